/*
 * Drives a restore dialog in which the user picks a book and then a catalog node, and hands that
 * choice back to whoever raised the restore event. A RestoreSmartCourseware event stores the
 * sender's callback and shows the dialog. Loading builds a fixed grade list and fetches the book
 * list from the server; picking a grade then filters that list locally. Next step fetches the
 * chosen book's catalog and switches to the tree view, and Restore passes the chosen node and the
 * book id to the stored callback and hides the dialog.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalviTra
{
    public class SmartCoursewareRestoreVM : SmartCoursewareBaseVM, IHomeAlert
    {

        #region 属性

        protected static SmartCoursewareRestoreVM instance;
        public static SmartCoursewareRestoreVM Instance
        {
            get
            {
                // The first read creates the shared instance and later reads return the same one;
                // the constructor is public, so other instances can still be built directly.
                return instance ?? (instance = new SmartCoursewareRestoreVM());
            }
        }
        /// <summary>
        ///  显示改变方法
        /// </summary>
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }
        // 显示
        public bool IsShow
        {
            get { return m_IsShow; }
            set
            {
                Set(ref m_IsShow, value);

                // The handler runs after Set on every assignment, including ones that leave the
                // value unchanged, because the result of Set is not checked.
                IsShowChangedEvent?.Invoke();
            }
        }        

        // 书本菜單集合
        public ObservableCollection<CoursewareBookMenu> CoursewareBookMenus
        {
            get { return m_CoursewareBookMenus; }
            set { Set(ref m_CoursewareBookMenus, value); }
        }
        // 选择的书本菜单集合
        public CoursewareBookMenu SelectedCoursewareBookMenu
        {
            get { return m_SelectedCoursewareBookMenu; }
            set { Set(ref m_SelectedCoursewareBookMenu, value); }
        }

        // 课件集合
        public ObservableCollection<ICoursewareBook> CoursewareBooks
        {
            get { return m_CoursewareBooks; }
            set { Set(ref m_CoursewareBooks, value); }
        }
        // 选择的课件
        public ICoursewareBook SelectedCoursewareBook
        {
            get { return m_SelectedCoursewareBook; }
            set
            {
                Set(ref m_SelectedCoursewareBook, value);
                // Only a non-null book turns Next on; assigning null leaves NextStepEnable as it
                // was, so GetBookInfo turns it off explicitly.
                if (m_SelectedCoursewareBook != null)
                {
                    NextStepEnable = true;
                }
            }
        }
        // 年级页面
        public ObservableCollection<SelectionGrade> GradeData
        {
            get { return m_gradeData; }
            set { Set(ref m_gradeData, value); }
        }
        // 选中年级页面
        public SelectionGrade SelectedGrade
        {
            get { return m_selectedGrade; }
            set
            {
                Set(ref m_selectedGrade, value);
                // A non-null grade refilters the books from m_BookList at once and clears the book
                // selection; assigning null skips the refilter.
                if (SelectedGrade != null)
                {
                    GetBookInfo(SelectedGrade.id);
                }
            }
        }
        // 显示课件目录
        public bool ShowTreeView
        {
            get { return m_ShowTreeView; }
            set { Set(ref m_ShowTreeView, value); }
        }
        // 下一步启用
        public bool NextStepEnable
        {
            get { return m_NextStepEnable; }
            set { Set(ref m_NextStepEnable, value); }
        }
        // 还原启用
        public bool RestoreEnable
        {
            get { return m_RestoreEnable; }
            set { Set(ref m_RestoreEnable, value); }
        }
        // 下一步命令
        public RelayCommand NextStepCommand
        {
            get;
            private set;
        }
        // 退回命令
        public RelayCommand BackStepCommand
        {
            get;
            private set;
        }
        // 还原命令
        public RelayCommand RestoreCommand
        {
            get;
            private set;
        }
        // 关闭命令
        public RelayCommand CloseCommand
        {
            get;
            private set;
        }
        // 选择菜单命令
        public RelayCommand<CoursewareBookMenu> SelectedMenuCommand
        {
            get;
            private set;
        }
        // 加载命令
        public RelayCommand LoadedCommand
        {
            get;
            private set;
        }
        // 书本列表
        private List<ICoursewareBook> m_BookList;
        // 显示
        private bool m_IsShow;
        // 书本菜单集合
        private ObservableCollection<CoursewareBookMenu> m_CoursewareBookMenus;
        // 选择的书本菜单
        private CoursewareBookMenu m_SelectedCoursewareBookMenu;
        // 课件集合
        private ObservableCollection<ICoursewareBook> m_CoursewareBooks;
        // 选择的课件
        private ICoursewareBook m_SelectedCoursewareBook;
        // 年级列表
        private ObservableCollection<SelectionGrade> m_gradeData;
        // 选择的年级
        private SelectionGrade m_selectedGrade;
        // 显示课件目录
        private bool m_ShowTreeView;
        // 下一步启用
        private bool m_NextStepEnable;
        // 还原启用
        private bool m_RestoreEnable;
        // 选择回调
        private Action<object> SelectedCallback;
        #endregion

        #region 构造函数

        public SmartCoursewareRestoreVM()
        {
            // This starting value only lasts until the view loads, because LoadedCommandProc sets
            // NextStepEnable back to false.
            NextStepEnable = true;
            CoursewareBooks = new ObservableCollection<ICoursewareBook>();
            CoursewareBookMenus = new ObservableCollection<CoursewareBookMenu>();
            m_BookList = new List<ICoursewareBook>();
            NextStepCommand = new RelayCommand(NextStepCommandProc);
            BackStepCommand = new RelayCommand(BackStepCommandProc);
            RestoreCommand = new RelayCommand(RestoreCommandProc);
            CloseCommand = new RelayCommand(CloseCommandProc);
            SelectedMenuCommand = new RelayCommand<CoursewareBookMenu>(SelectedMenuCommandProc);
            LoadedCommand = new RelayCommand(LoadedCommandProc);
            // The restore event listed here is the one that ProcessEvent handles.
            Register(new List<object>() { HomeEvents.RestoreSmartCourseware });
        }
        #endregion

        #region 命令处理

        // 加载命令
        void LoadedCommandProc()
        {
            NextStepEnable = false;
            ShowTreeView = false;
            // Section 1 gives seven entries: the all-grades entry with id 0, then grades 1 to 6.
            GradeData = new ObservableCollection<SelectionGrade>(CreateStaticGrade(1));
            // Choosing the first entry (id 0) runs GetBookInfo(0), which copies whatever
            // m_BookList holds from an earlier load and clears the book selection.
            SelectedGrade = GradeData[0];

            // This empties the copy that was just made, so the book list stays empty until the
            // server replies; an error reply, whose handler does nothing, leaves it empty.
            CoursewareBooks.Clear();
              HttpHelper.Post(HttpParam.GetSmartCoursewareFolderList(0), (msg, data) =>
             {
                 var bookInfo = data.GetData<WebSmartPresentationListModel>();
                 if (bookInfo.book_list != null)
                 {
                     // A reply with a non-null book_list replaces m_BookList and shows the whole
                     // list; the currently selected grade is not applied again here.
                     m_BookList = bookInfo.book_list.ToList();
                       CoursewareBooks = new ObservableCollection<ICoursewareBook>(m_BookList);

                 }
             }, (errorMsg) => { }, false, true);
        }

        // 处理事件
        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            switch (msg.msgId)
            {
                case HomeEvents.RestoreSmartCourseware:
                    // Only the latest event's callback is kept, and a later event replaces it.
                    SelectedCallback = msg.callBack;
                    // Showing goes through IsShow, so IsShowChangedEvent fires as well.
                    IsShow = true;
                    break;
            }
        }
        // 选择菜单命令
        void SelectedMenuCommandProc(CoursewareBookMenu coursewareBookMenu)
        {
            // This property is the one RestoreCommandProc requires before it will restore.
            SelectedCoursewareBookMenu = coursewareBookMenu;
        }

        // 下一步命令
        void NextStepCommandProc()
        {
            // A book must be chosen before its catalog can be fetched; otherwise a tip is shown
            // and the view stays on the book list.
            if (SelectedCoursewareBook == null)
            {
                TipManager.Tips("请选择书本");
                return;
            }
            ShowTreeView = true;
              // The target tree is fetched for the selected book cast to SmartBookDbModel. A book
              // of another ICoursewareBook type reaches GetBookInfo's request as null.
              // ShowTreeView is set before the reply, so the tree view shows whatever menus were
              // loaded earlier until the new ones arrive; a failed request clears them.
              HttpHelper.Post(HttpParam.GetBookCatalogInfo(SelectedCoursewareBook as SmartBookDbModel), (catamsg, catadata) =>
              {
                  CoursewareBookMenus = null;
                  CoursewareBookMenus = new ObservableCollection<CoursewareBookMenu>(catadata.GetData<List<CoursewareBookMenu>>());
                  // The selected node is cleared so that a node belonging to the previous book
                  // cannot be restored into the new one.
                  SelectedCoursewareBookMenu = null;
              }, (errorMsg) => { CoursewareBookMenus = null; }, false, true);
        }
        // 退回命令
        void BackStepCommandProc()
        {
            // Going back drops the chosen node, so Restore needs a fresh choice after Next; the
            // book selection is kept.
            SelectedCoursewareBookMenu = null;
            ShowTreeView = false;
        }
        // 还原命令
        void RestoreCommandProc()
        {
            // Without a chosen node nothing is sent and the dialog stays open with a tip.
            if (SelectedCoursewareBookMenu == null)
            {
                TipManager.Tips("请先选择还原路径");
                return;
            }
            if (SelectedCallback != null)
            {
                // The callback gets a two-element object array: the chosen menu first, then the id
                // of the selected book.
                SelectedCallback(new object[] { SelectedCoursewareBookMenu,SelectedCoursewareBook.id});
            }
            // The dialog is hidden even when no callback was stored.
            this.IsShow = false;
        }
        // 关闭命令
        void CloseCommandProc()
        {
            // Closing hides the dialog without calling the callback; the stored callback stays
            // until the next restore event replaces it.
            this.IsShow = false;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 通过年级判断书本
        /// </summary>
        /// <param name="gradeId"></param>
        void GetBookInfo(int gradeId)
        {
            // Id 0 is the all-grades entry and means no filter. Any other id keeps only books
            // whose grade matches, so grade 3 keeps the books with grade == 3.
            if (gradeId == 0)
            {
                CoursewareBooks = new ObservableCollection<ICoursewareBook>(m_BookList);
            }
            else
            {
                CoursewareBooks = new ObservableCollection<ICoursewareBook>(m_BookList.Where(p => p.grade == gradeId));
            }
            // Because the list has changed, the earlier book choice is dropped and Next is
            // disabled until a book in the new list is picked.
            SelectedCoursewareBook = null;
            NextStepEnable = false;
        }
        /// <summary>
        /// 创建年级类型
        /// </summary>
        /// <param name="section_id"></param>
        /// <returns></returns>
        private List<SelectionGrade> CreateStaticGrade(int section_id = 0)
        {
            List<SelectionGrade> gradeData = new List<SelectionGrade>();
            // Section 0 gives 13 entries (all grades plus ids 1 to 12) and section 1 gives 7 (all
            // grades plus ids 1 to 6). Any other value returns an empty list, and then
            // GradeData[0] in LoadedCommandProc would throw ArgumentOutOfRangeException.
            switch (section_id)
            {
                case 0:
                    gradeData.Add(new SelectionGrade() { id = 0, name = "全部年级" });
                    gradeData.Add(new SelectionGrade() { id = 1, name = "一年级" });
                    gradeData.Add(new SelectionGrade() { id = 2, name = "二年级" });
                    gradeData.Add(new SelectionGrade() { id = 3, name = "三年级" });
                    gradeData.Add(new SelectionGrade() { id = 4, name = "四年级" });
                    gradeData.Add(new SelectionGrade() { id = 5, name = "五年级" });
                    gradeData.Add(new SelectionGrade() { id = 6, name = "六年级" });
                    gradeData.Add(new SelectionGrade() { id = 7, name = "七年级" });
                    gradeData.Add(new SelectionGrade() { id = 8, name = "八年级" });
                    gradeData.Add(new SelectionGrade() { id = 9, name = "九年级" });
                    gradeData.Add(new SelectionGrade() { id = 10, name = "高一" });
                    gradeData.Add(new SelectionGrade() { id = 11, name = "高二" });
                    gradeData.Add(new SelectionGrade() { id = 12, name = "高三" });
                    break;
                case 1:
                    gradeData.Add(new SelectionGrade() { id = 0, name = "全部年级" });
                    gradeData.Add(new SelectionGrade() { id = 1, name = "一年级" });
                    gradeData.Add(new SelectionGrade() { id = 2, name = "二年级" });
                    gradeData.Add(new SelectionGrade() { id = 3, name = "三年级" });
                    gradeData.Add(new SelectionGrade() { id = 4, name = "四年级" });
                    gradeData.Add(new SelectionGrade() { id = 5, name = "五年级" });
                    gradeData.Add(new SelectionGrade() { id = 6, name = "六年级" });
                    break;
            }

            // Every call builds new SelectionGrade objects, so entries from an earlier load are
            // never the same references as the new ones.
            return gradeData;
        }
        #endregion
    }
}
