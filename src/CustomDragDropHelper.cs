/*
 * An attached property makes an element draggable: setting it to a CustomDragDrop attaches that
 * object's mouse handlers, and replacing or clearing it detaches the old one. currentDragObject is
 * a static slot that CustomDragDrop fills for the length of a drag.
 */
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 拖动源附加属性：元素的 CustomDragDrop 对象让它可被拖动；拖动期间 currentDragObject 为被拖动的元素
    /// </summary>
    public static class CustomDragDropHelper
    {
        /// <summary>
        /// 正在拖动的元素（目录编辑里是 Tag 为目录的表头 ContentPresenter），拖动结束后为 null
        /// </summary>
        public static object currentDragObject;

        /// <summary>
        /// The default is null; the change callback does all attaching and detaching.
        /// </summary>
        public static readonly DependencyProperty CustomDragDropProperty =
            DependencyProperty.RegisterAttached(
                "CustomDragDrop",
                typeof(CustomDragDrop),
                typeof(CustomDragDropHelper),
                new PropertyMetadata(null, OnCustomDragDropChanged));

        /// <summary>
        /// 元素的拖动对象，第一次取时创建，元素从此可被拖动
        /// </summary>
        public static CustomDragDrop GetCustomDragDrop(UIElement element)
        {
            // Reading has a side effect: the first call creates an object and sets it, which fires
            // the change callback and makes the element draggable.
            CustomDragDrop customDragDrop = (CustomDragDrop)element.GetValue(CustomDragDropProperty);
            if (customDragDrop == null)
            {
                customDragDrop = new CustomDragDrop();
                element.SetValue(CustomDragDropProperty, customDragDrop);
            }
            return customDragDrop;
        }

        public static void SetCustomDragDrop(UIElement element, CustomDragDrop value)
        {
            // Setting null detaches the current handlers.
            element.SetValue(CustomDragDropProperty, value);
        }

        private static void OnCustomDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a UIElement are ignored.
            if (d is UIElement element)
            {
                (e.OldValue as CustomDragDrop)?.Detach(element);
                (e.NewValue as CustomDragDrop)?.Attach(element);
            }
        }
    }
}
