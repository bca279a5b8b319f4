/*
 * Depth-first walk of the visual tree below parent, which itself is never tested; FindChildList
 * yields matches lazily, and FindChild stops at the first one.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 在可视树中按名称查找子元素
    /// </summary>
    public static class UIFindHelper
    {
        /// <summary>
        /// 第一个名为 name 的 T 类型子元素，没有时为 null
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            foreach (T child in parent.FindChildList<T>(name))
            {
                return child;
            }
            return null;
        }

        /// <summary>
        /// 所有名为 name 的 T 类型子元素，按可视树从上到下的顺序
        /// </summary>
        public static IEnumerable<T> FindChildList<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A match's descendants are still searched; for A named x holding B named x,
                // followed by a sibling C named x, the order is A, B, C.
                if (child is T element && element.Name == name)
                    yield return element;
                foreach (T descendant in child.FindChildList<T>(name))
                {
                    yield return descendant;
                }
            }
        }
    }
}
