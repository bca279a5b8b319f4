/*
 * Code-behind for the book outline page, which mostly overrides WPF input defaults. It raises
 * wheel events again so outer elements see them, and it blocks automatic bring-into-view
 * scrolling. It forwards dropped files as an import message and handles tree item clicks itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FormsApplication = System.Windows.Forms.Application;
namespace DalviTra
{
    /// <summary>
    /// 备课书籍目录显示界面
    /// </summary>
    public partial class SmartBookDetailView : UserControl
    {
        public SmartBookDetailView()
        {
            InitializeComponent();
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                // A new MouseWheel event with the same delta is raised on the sender, so the
                // bubbling copy reaches ancestors even when an inner control handles the original.
                var mouseWheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                frameworkElement.RaiseEvent(mouseWheelEventArgs);
            }
        }

        private void FrameworkElement_OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops ancestor scroll viewers from jumping when an item
            // is focused or selected.
            e.Handled = true;
        }

        private void Grid_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are forwarded, and the path array goes to PptImportWhenOpen
            // subscribers.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of paths, one for each dropped file.
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                MessengerHelper.Send(HomeEvents.PptImportWhenOpen, paths);
            }
        }

        private void UnitTreeViewItem_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItem treeViewItem)
            {
                // The value is read before Focus, since focusing the item can select it.
                bool wasSelected = treeViewItem.IsSelected;
                // Focusable is switched on only while this handler runs, so at other times the
                // items cannot take keyboard focus.
                treeViewItem.Focusable = true;
                treeViewItem.Focus();
                // A click on an item that was already selected before the focus toggles expansion,
                // while the first click only selects.
                if (wasSelected)
                {
                    treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
                }
                if (treeViewItem.DataContext is CoursewareBookMenu menu)
                {
                    // Copies the new expansion state back to the bound menu model.
                    menu.IsExpanded = treeViewItem.IsExpanded;
                }
                Console.WriteLine(treeViewItem.IsExpanded);
                treeViewItem.Focusable = false;
            }

            // The event is marked handled even when the sender is not a TreeViewItem, so the
            // default click handling and bubbling stop here.
            e.Handled = true;
        }

        private void EventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            // Swallows the mouse button event for whatever element the style setter is attached
            // to.
            e.Handled = true;
        }

        private void UIElement_OnTouchMove(object sender, TouchEventArgs e)
        {
        }
    }
}
