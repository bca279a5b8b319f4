/*
 * Builds a WPF context menu from items, opens it at the mouse pointer shifted by x and y, and
 * hands the clicked item to callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DalviTra
{
    /// <summary>
    /// 右键菜单：在鼠标处弹出，每项一个菜单项，line 的项后加分隔线，选中后回调该项
    /// </summary>
    public static class RightMenuManager
    {
        public static void Show(List<ListAlertItem> items, Action<ListAlertItem> callback, int x = 0, int y = 0)
        {
            ContextMenu menu = new ContextMenu
            {
                Placement = PlacementMode.MousePoint,
                HorizontalOffset = x,
                VerticalOffset = y
            };

            for (int i = 0; i < items.Count; i++)
            {
                // The item is copied to a local inside the loop so each Click handler keeps its
                // own item; capturing items[i] would read the shared loop counter after the loop
                // has ended.
                ListAlertItem item = items[i];
                MenuItem menuItem = new MenuItem { Header = item.Name };
                menuItem.Click += (sender, e) => callback?.Invoke(item);
                menu.Items.Add(menuItem);

                // 最后一项后不加分隔线
                if (item.line && i < items.Count - 1)
                    menu.Items.Add(new Separator());
            }

            menu.IsOpen = true;
        }
    }
}
