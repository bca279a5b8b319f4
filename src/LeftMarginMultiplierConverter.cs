/*
 * Turns a TreeViewItem into a left margin proportional to its nesting depth, for indenting tree
 * rows through a binding. The depth helper walks up the visual tree to the nearest ancestor
 * TreeViewItem. It recurses until it reaches the TreeView or runs out of parents.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DalviTra
{
    public class LeftMarginMultiplierConverter : IValueConverter
    {
        /// <summary>
        /// Indent per level, set where the converter is declared. The default of 0 gives no indent.
        /// </summary>
        public double Length { get; set; }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is not a TreeViewItem gives a zero margin. Otherwise, for example, a
            // Length of 19 at depth 2 gives a left margin of 38.
            TreeViewItem item = value as TreeViewItem;
            if (item == null)
                return new Thickness(0);

            //可以用一个依赖属性Length来为数值系数赋值
            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion works one way only.
            throw new NotSupportedException();
        }
    }
    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body always returns, so it acts as an if. Each level adds one, so an item
            // nested under two other items gets depth 2.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        public static TreeViewItem GetParent(TreeViewItem item)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            // Skips the visual elements, such as presenters and panels, that lie between an item
            // and its container.
            while (parent != null && !(parent is TreeViewItem || parent is TreeView))
            {
                //用可视化树
                parent = VisualTreeHelper.GetParent(parent);
            }
            // Null when the nearest stop is the TreeView itself, or the item is not under a tree
            // view, which ends the depth recursion.
            return parent as TreeViewItem;
        }
    }
}
