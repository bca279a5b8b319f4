/*
 * Code-behind for the book menu editor, which binds to SmartBookMenuEditVM.Instance and draws
 * drop-target highlights during drag and drop. The DragOver handlers for header, left and bottom
 * borders each draw a one-pixel edge and store the border in lastDrag. DragLeave clears the border
 * the pointer leaves, and the custom drag helper's FinishDrag clears whichever border was
 * highlighted last. Double-clicking a selected tree item starts its name editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// SmartBookMenuEditView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartBookMenuEditView : UserControl
    {
        public SmartBookMenuEditView()
        {
            InitializeComponent();
            // The view model comes from the static Instance property rather than being created by
            // this view.
            this.DataContext = SmartBookMenuEditVM.Instance;
        }

        private void BorderHeader_DragOver(object sender, DragEventArgs e)
        {
            Border border = (Border)sender;
            SetTopDrag(border);
            // The border is remembered so that FinishDrag can clear its highlight as well as
            // DragLeave.
            lastDrag = border;
        }

        private void BorderHeader_DragLeave(object sender, DragEventArgs e)
        {
            Border border = (Border)sender;
            ClearDrag(border);
        }

        private void PART_Header_OnLoaded(object sender, RoutedEventArgs e)
        {
            var customDrag = CustomDragDropHelper.GetCustomDragDrop(sender as UIElement);
            // Removing before adding keeps each handler attached once even if Loaded runs again
            // for the same header.
            customDrag.BeginDraging -= CustomDragDropHelper_BeginDraging;
            customDrag.BeginDraging += CustomDragDropHelper_BeginDraging;
            customDrag.FinishDrag -= CustomDragDropHelper_FinishDrag;
            customDrag.FinishDrag += CustomDragDropHelper_FinishDrag;
        }

        /// <summary>
        /// Nothing happens at drag start; highlights appear only from the DragOver handlers.
        /// </summary>
        private void CustomDragDropHelper_BeginDraging(object sender, EventArgs e)
        {
        }

        private void CustomDragDropHelper_FinishDrag(object sender, EventArgs e)
        {
            // lastDrag is not reset here, so a later finish clears the same border again, which
            // does no harm.
            ClearDrag(lastDrag);
        }

        /// <summary>
        /// One field is shared by every header, left and bottom border in this view, so only the
        /// most recent one is tracked.
        /// </summary>
        private Border lastDrag;

        private static void SetTopDrag(Border obj)
        {
            // A top edge marks headers; SetBottomDrag draws a bottom edge in a different colour
            // instead.
            obj.BorderThickness = new Thickness(0, 1, 0, 0);
            obj.BorderBrush = ColorHelper.StringToBrush("#FFE810");
        }

        private static void SetBottomDrag(Border obj)
        {
            obj.BorderThickness = new Thickness(0, 0, 0, 1);
            obj.BorderBrush = ColorHelper.StringToBrush("#13C2C2");
        }

        private static void ClearDrag(Border obj)
        {
            // lastDrag is still null when FinishDrag fires before any DragOver has run.
            if (obj == null)
                return;

            obj.BorderThickness = new Thickness(0);
            obj.BorderBrush = Brushes.Transparent;
        }

        private void TreeViewItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = sender as TreeViewItem;
            // Tag is expected to hold a CoursewareBookMenu.
            var menuModel = item.Tag as CoursewareBookMenu;

            // A double-click on an item whose model is not selected is only marked handled.
            if (menuModel.IsSelected)
            {
                var nameEdit = UIFindHelper.FindChild<TreeViewItemNameEditView>(sender as TreeViewItem, "NameEdit");
                // Raising Click on EditBtn reuses the name editor's own edit handling.
                nameEdit.EditBtn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, nameEdit.EditBtn));
            }

            // Set in both branches, so the double-click goes no further along its route.
            e.Handled = true;
        }

        private void BorderLeft_DragOver(object sender, DragEventArgs e)
        {
            Border border = (Border)sender;
            // Left borders use the same bottom-edge marker as bottom borders.
            SetBottomDrag(border);
            lastDrag = border;
        }

        private void BorderBottom_DragOver(object sender, DragEventArgs e)
        {
            Border border = (Border)sender;
            SetBottomDrag(border);
            lastDrag = border;
        }
    }
}
