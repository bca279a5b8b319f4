/*
 * Plugs the smart courseware tab into the home shell through a MEF export under the contract name
 * "IHomeTabItem". Every member hands its work to singleton view models. Showing and hiding go
 * through SmartCoursewareContainerVM, and the dialog members pair each singleton dialog view model
 * with a newly built view. The constructor touches the container singleton, so creating this tab
 * also creates that view model, which wires the book list and detail view models to it as their
 * parent.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace DalviTra
{
    [Export("IHomeTabItem", typeof(IHomeTabItem))]
    public class HomeTabSmart : IHomeTabItem, IHomeTabItemNeedClear,IHomeTabItemNeedAlert
    {
        public HomeTabSmart()
        {
            // Reading Instance here builds the container singleton on first use, before TabType is
            // copied into it.
            SmartCoursewareContainerVM.Instance.TabType = TabType;
        }

        /// <summary>
        /// 界面实现类型
        /// </summary>
        public HomeTabType TabType
        {
            get { return HomeTabType.HomeTabSmart; }
        }

        /// <summary>
        /// 展示页
        /// </summary>
        public UserControl TabView
        {
            // Each read creates a new view, so a caller that wants one instance must keep it.
            // Every such view binds to the same container singleton.
            get { return new SmartCoursewareContainerView(); }
        }

        /// <summary>
        /// 是否正在显示
        /// </summary>
        public bool IsShowing { get; set; }

        /// <summary>
        /// 加载菜单
        /// </summary>
        public void RefreshShow()
        {
            // The action menu is built on the first show only, unless IsInitAction is reset.
            if (!SmartCoursewareContainerVM.Instance.IsInitAction)
                SmartCoursewareContainerVM.Instance.InitActionMenu();

            //如果当前有菜单展示，直接加载菜单；否则展示书籍列表
            if (SmartCoursewareContainerVM.Instance.CurrentMenu != null)
            {
                // When a current menu exists, it is shown again instead of falling back to the
                // book list.
                SmartCoursewareContainerVM.Instance.CurrentMenu.SetPageCheck();
                SmartCoursewareContainerVM.Instance.CurrentMenu.Show(false);
            }
            else
            {
                // With no current menu, the book list is the default page.
                SmartBookListVM.Instance.Show(true);
            }
        }

        /// <summary>
        /// 清理数据，退出班级后弹窗提升
        /// </summary>
        public void HomeDataClear()
        {
            // All pages are hidden first, and then the action menu is built again for the next
            // show.
            SmartCoursewareContainerVM.Instance.HideAll();
            SmartCoursewareContainerVM.Instance.InitActionMenu();
        }

        /// <summary>
        /// 获取alert弹出的模型
        /// </summary>
        /// <returns></returns>
        public List<IHomeAlert> GetHomeAlertVMs()
        {
            // A new list is built on each call, but its entries are the same singletons every
            // time, and GetHomeAlertView must recognise each of them.
            return new List<IHomeAlert>
            {
                SmartBookCreateVM.Instance,//创建备课书弹窗
                SmartBookMenuEditVM.Instance,//编辑备课书目录弹窗
                SmartCoursewareCreateVM.Instance,//新建PPT
                SmartCoursewareMoveVM.Instance,//移动备课
                SmartCoursewareCopyVM.Instance,//复制备课
                SmartCoursewareReNameVM.Instance,//编辑名字
                SmartCoursewareImportPPTVM.Instance,//导入文件
                SmartCoursewareRestoreVM.Instance,//恢复备课
            };
        }

        /// <summary>
        /// 根据vm获取alert弹出的视图
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
        public UserControl GetHomeAlertView(IHomeAlert vm)
        {
            // Matching is by reference against the singletons, so only the exact Instance objects
            // listed in GetHomeAlertVMs get a view.
            if (vm == SmartBookCreateVM.Instance)
                return new SmartBookCreateView();
            if (vm == SmartBookMenuEditVM.Instance)
                return new SmartBookMenuEditView();
            if (vm == SmartCoursewareCreateVM.Instance)
                return new SmartCoursewareCreateView();
            if (vm == SmartCoursewareMoveVM.Instance)
                return new SmartCoursewareMoveView();
            if (vm == SmartCoursewareCopyVM.Instance)
                return new SmartCoursewareCopyView();
            if (vm == SmartCoursewareReNameVM.Instance)
                return new SmartCoursewareReNameView();
            if (vm == SmartCoursewareImportPPTVM.Instance)
                return new SmartCoursewareImportPPTView();
            if (vm == SmartCoursewareRestoreVM.Instance)
                return new SmartCoursewareRestoreView();

            // Any other view model, including null, yields null.
            return null;
        }

        /// <summary>
        /// 切换到另一tab页前的界面清理
        /// </summary>
        public void RefreshHide()
        {
            // Unlike HomeDataClear, this does not rebuild the action menu.
            SmartCoursewareContainerVM.Instance.HideAll();
        }

        /// <summary>
        /// tab页下子界面，目前没有
        /// </summary>
        /// <param name="viewName"></param>
        /// <returns></returns>
        public UserControl GetSubView(string viewName)
        {
            // Always null, because this tab has no sub views.
            return null;
        }
    }
}
