/*
 * What a tab page offers its host: its type, its root view, a showing flag with refresh hooks, and
 * named sub-views on request.
 */
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 宿主通过 MEF 加载的tab页
    /// </summary>
    public interface IHomeTabItem
    {
        HomeTabType TabType { get; }

        UserControl TabView { get; }

        bool IsShowing { get; set; }

        void RefreshShow();

        void RefreshHide();

        UserControl GetSubView(string viewName);
    }
}
