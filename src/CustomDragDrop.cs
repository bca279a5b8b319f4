/*
 * Detects the start of a drag on one element and runs a WPF drag-and-drop for it. Preview
 * mouse-down records a start point relative to the element, preview mouse-move starts
 * DragDrop.DoDragDrop once the system drag distance is passed, and mouse-up clears the start
 * point. BeginDraging and FinishDrag bracket the blocking drag with the element as sender, and
 * CustomDragDropHelper.currentDragObject holds the element for that time.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 一个元素的拖动：按下左键并移动超过系统拖动距离后开始拖动，
    /// 拖动期间 CustomDragDropHelper.currentDragObject 为该元素
    /// </summary>
    public class CustomDragDrop
    {
        public event EventHandler BeginDraging;

        public event EventHandler FinishDrag;

        private UIElement element;
        /// <summary>
        /// null means no pending press; it is cleared on button up, when a drag starts, or when a
        /// move finds the button already released.
        /// </summary>
        private Point? startPoint;

        /// <summary>
        /// Called from the attached property's change callback; the stored element is the reference
        /// for all positions.
        /// </summary>
        internal void Attach(UIElement element)
        {
            this.element = element;
            element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove += Element_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp += Element_PreviewMouseLeftButtonUp;
        }

        internal void Detach(UIElement element)
        {
            element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= Element_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= Element_PreviewMouseLeftButtonUp;
            // The stored element is cleared only when it is the one being detached.
            if (this.element == element)
                this.element = null;
        }

        private void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 在编辑中的文本框里按下是选文字，不拖动
            startPoint = IsInEditingTextBox(e.OriginalSource as DependencyObject) ? (Point?)null : e.GetPosition(element);
        }

        private void Element_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            startPoint = null;
        }

        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (startPoint == null || element == null)
                return;
            // This covers a button released where no up event reached the element.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                startPoint = null;
                return;
            }

            Vector moved = e.GetPosition(element) - startPoint.Value;
            // A drag starts once either axis reaches the system minimum; for example, with a
            // minimum of 4, a move of (5, 1) starts one.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            // The start point is cleared before the drag, so moves during or after it cannot start
            // a second one.
            startPoint = null;
            UIElement dragged = element;
            CustomDragDropHelper.currentDragObject = dragged;
            BeginDraging?.Invoke(dragged, EventArgs.Empty);
            // DoDragDrop blocks until drop or cancel, and the finally block raises FinishDrag and
            // resets the shared field even if it throws.
            try
            {
                // Drop targets must look up the data by this type's full name to get the dragged
                // element.
                DragDrop.DoDragDrop(dragged, new DataObject(typeof(CustomDragDrop).FullName, dragged), DragDropEffects.Move);
            }
            finally
            {
                FinishDrag?.Invoke(dragged, EventArgs.Empty);
                CustomDragDropHelper.currentDragObject = null;
            }
        }

        private bool IsInEditingTextBox(DependencyObject source)
        {
            // The walk goes up toward the element, using the visual tree for visuals and the
            // logical tree otherwise, e.g. for text content elements.
            while (source != null && source != element)
            {
                // The first text box found decides: an enabled one blocks the drag, a disabled one
                // lets it start.
                if (source is TextBoxBase textBox)
                    return textBox.IsEnabled;
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return false;
        }
    }
}
