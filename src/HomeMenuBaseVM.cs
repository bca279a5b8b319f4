/*
 * Base view model for a tab page and its sub-pages. Pages form a tree through ParentMenu, whose
 * setter keeps the parent's subMenus list in step. Show on one page hides its siblings and, by
 * default, records it as the parent's CurrentMenu. A page receives messages only after Register.
 * The first call subscribes OnMessage to every MsgBase on the default messenger, and OnMessage
 * passes on to the overridable ProcessEvent only those whose msgId is in the registered list.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace DalviTra
{
    /// <summary>
    /// tab页及其子界面的基类：子界面之间的切换，以及界面注册的消息
    /// </summary>
    public class HomeMenuBaseVM : ViewModelBase
    {
        public HomeMenuBaseVM()
        {
            DispatcherHelper.CaptureUIContext();
        }

        #region 导航

        private readonly List<HomeMenuBaseVM> subMenus = new List<HomeMenuBaseVM>();

        private HomeMenuBaseVM parentMenu;

        /// <summary>
        /// 父界面，设置后本界面成为父界面的子界面之一
        /// </summary>
        public HomeMenuBaseVM ParentMenu
        {
            get { return parentMenu; }
            set
            {
                // The page leaves the old parent's list before joining the new one, so it sits in
                // at most one subMenus list. Setting the same parent again removes it and adds it
                // back, leaving it in the list once.
                parentMenu?.subMenus.Remove(this);
                parentMenu = value;
                parentMenu?.subMenus.Add(this);
            }
        }

        /// <summary>
        /// 当前显示的子界面，为空时显示初始界面
        /// </summary>
        public HomeMenuBaseVM CurrentMenu { get; private set; }

        public HomeTabType TabType { get; set; }

        public bool IsInitAction { get; private set; }

        private bool ifShow;

        public bool IfShow
        {
            get { return ifShow; }
            set { Set(ref ifShow, value); }
        }

        /// <summary>
        /// 显示本界面并隐藏同级界面；ifRecord 时记为父界面的当前界面
        /// </summary>
        public virtual void Show(bool ifRecord = true)
        {
            if (ParentMenu != null)
            {
                // Siblings are the parent's other sub-pages; a page without a parent hides nothing
                // and only shows itself.
                foreach (var menu in ParentMenu.subMenus)
                {
                    if (menu != this)
                        menu.Hide();
                }
            }

            IfShow = true;
            // With ifRecord false the page becomes visible but the parent's CurrentMenu keeps its
            // previous value.
            if (ifRecord)
                SetPageCheck();
        }

        public virtual void Hide()
        {
            IfShow = false;
        }

        /// <summary>
        /// 隐藏所有子界面
        /// </summary>
        public void HideAll()
        {
            foreach (var menu in subMenus)
            {
                menu.Hide();
            }
        }

        /// <summary>
        /// 设为父界面的当前界面
        /// </summary>
        public void SetPageCheck()
        {
            if (ParentMenu != null)
                ParentMenu.CurrentMenu = this;
        }

        /// <summary>
        /// 初始化菜单：没有当前界面，下次显示初始界面
        /// </summary>
        public void InitActionMenu()
        {
            IsInitAction = true;
            CurrentMenu = null;
            // LoadingVM guards against a second subscription, so every page may call this without
            // the export handler running twice.
            LoadingVM.Instance.RegisterExportView();
        }

        #endregion

        #region 消息

        private readonly List<object> msgIds = new List<object>();

        /// <summary>
        /// 注册消息，收到这些消息时调用 ProcessEvent
        /// </summary>
        public void Register(List<object> msgIds)
        {
            // The messenger subscription is made while the id list is still empty; later calls
            // only extend the list.
            if (this.msgIds.Count == 0)
                Messenger.Default.Register<MsgBase>(this, OnMessage);
            this.msgIds.AddRange(msgIds);
        }

        private void OnMessage(MsgBase msg)
        {
            // Every page sees every MsgBase, so this filter decides what ProcessEvent gets. Ids
            // are compared with Equals, so a boxed HomeEvents value matches only the same enum
            // value.
            if (msgIds.Contains(msg.msgId))
                ProcessEvent(msg);
        }

        public virtual void ProcessEvent(MsgBase msg)
        {
        }

        #endregion
    }
}
