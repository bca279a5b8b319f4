/*
 * Book list page with search box hover and focus styling, an edition filter popup, and hand-made
 * card virtualisation. Each book slot is an empty Grid named BookItem. On load, scroll and resize,
 * the page tests whether a slot lies in the viewport. If it does, the page attaches a pooled
 * SmartBookItemView; if not, it detaches the card back to the pool. The IsHitTestVisible flag on a
 * slot also marks whether it should be shown, and the delayed attach checks that flag.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 备课书籍展示界面
    /// </summary>
    public partial class SmartBookListView : UserControl
    {
        public SmartBookListView()
        {
            InitializeComponent();
            this.DataContext = SmartBookListVM.Instance;
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hex string is turned into a brush by an extension method.
            serchbg.Background = "#E6E9EF".StringToBrush();
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            serchbg.Background = "#F4F5F9".StringToBrush();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = "#13C2C2".StringToBrush();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus clears the border highlight.
            serchbg.BorderBrush = new SolidColorBrush(Colors.Transparent);
        }

        //选中教材筛选后关闭弹窗
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton r)
            {
                if (r.Tag is SmartCourseEditionModel model)
                {
                    // The selection is sent out first. The popup stays open when the edition has
                    // child models, so a deeper level can still be picked.
                    MessengerHelper.Send(SmartBlockEvents.SECOND_LEVEL_CURRICULUM_SELECTED, model);
                    if (model.ChildModels == null || model.ChildModels.Count == 0)
                        subjectPopup.IsOpen = false;
                }
            }

        }

        private void SubjectList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unchecks the filter toggle after a subject is picked.
            filter.IsChecked = false;
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                // The offset read here is the value before this wheel step is applied. Scrolling
                // up shows the title only when that offset is 0, and any downward scroll hides it.
                if (e.Delta > 0)
                {
                    if (scrollViewer.VerticalOffset > 0)
                        TitleTextBlock.Visibility = Visibility.Collapsed;
                    else
                        TitleTextBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    TitleTextBlock.Visibility = Visibility.Collapsed;
                }
            }
        }

        //系统加载，有选中item加载卡片ui，反之清理
        private void BookItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The location value from the check is not used here.
            if (sender is Grid grid && CheckBookItemIsShow(grid, out int i))
            {
                ShowOneBookItem(grid);
            }
        }

        private void BookItem_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveOneBookItem(sender as Grid);
        }

        private void BookScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Skips events raised before the scroller is loaded.
            if (BookScroll.IsLoaded)
            {
                RefreshBookItemsShow();
            }
        }

        private void BookScroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (BookScroll.IsLoaded)
            {
                RefreshBookItemsShow();
            }
        }

        /// <summary>
        /// 刷新卡片控件加载
        /// </summary>
        private void RefreshBookItemsShow()
        {
            Grid[] grids = BookScroll.FindChildList<Grid>("BookItem").ToArray();
            foreach (Grid grid in grids)
            {
                if (CheckBookItemIsShow(grid, out int i))
                {
                    ShowOneBookItem(grid);
                }
                else
                {
                    // The scan stops at the first slot below the viewport that already had no
                    // card, on the view that later slots lie further down. A slot below the
                    // viewport that still held a card is emptied, and the scan continues.
                    if (!SaveOneBookItem(grid) && i == 2)//没有找到可见的数据，那后面的就不用查询了
                        break;
                }
            }
        }

        /// <summary>
        /// 验证对应的卡片ui是否在可见区
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        private bool CheckBookItemIsShow(Grid grid, out int location)
        {
            // Finds the slot's position inside the list control, then makes it relative to the
            // viewport top by subtracting the scroll offset.
            Point p = grid.TranslatePoint(new Point(), BookListControl);
            var h = p.Y - BookScroll.VerticalOffset;//卡片相对可视区上方距离
            // A slot whose top is more than 234 units above the viewport counts as above, with
            // location 0. For example, an h of -100 still counts as shown.
            if (h < -234)
            {
                location = 0;
                return false;
            }
            // For example, with a viewport height of 600, an h of 650 counts as below, with
            // location 2.
            if (h > BookScroll.ActualHeight)
            {
                location = 2;
                return false;
            }
            //控件在显示区范围
            location = 1;
            return true;
        }

        private void ShowOneBookItem(Grid grid)
        {
            // This flag is set before the delayed attach, so the callback can tell whether the
            // slot was hidden again in the meantime.
            grid.IsHitTestVisible = true;
            if (grid.Children.Count == 0)
            {
                // The card is added later on the dispatcher. The conditions are checked again
                // because the slot may have been filled, unloaded or hidden in between.
                DispatcherHelper.BeginBackGroundInvoke(() =>
                {
                    if (grid.Children.Count == 0 && grid.IsLoaded && grid.IsHitTestVisible)
                        grid.Children.Add(SmartBookItemView.GetOne());
                });
            }

        }

        private bool SaveOneBookItem(Grid grid)
        {
            // Clearing the flag makes any pending attach from ShowOneBookItem skip this slot.
            grid.IsHitTestVisible = false;
            if (grid.Children.Count > 0)
            {
                SmartBookItemView smartBookItemView = grid.Children[0] as SmartBookItemView;
                // The card is detached before pooling, because a WPF element can have only one
                // logical parent.
                grid.Children.Clear();

                SmartBookItemView.SaveOne(smartBookItemView);

                return true;
            }
            // False means the slot was already empty, and RefreshBookItemsShow uses this to decide
            // when to stop scanning.
            return false;
        }
    }
}
