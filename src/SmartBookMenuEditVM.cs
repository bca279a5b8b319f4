/*
 * Runs an editor for a book's menu tree, working on a deep copy of the book's menus so that
 * nothing changes on the book until a save is confirmed. Show picks a "new" or "edit" label and
 * calls SetCurrentData, which copies the tree, sets depths and LocalIds, and opens the editor.
 * Commands then add, delete or drag entries in CurrentBookMenusbook, with every entry located by
 * LocalId through ParentNode. OkCommand checks for duplicate names, renumbers sort, sets parent_id
 * and asks for confirmation. A confirmed save hands the tree and the deleted entries to
 * CoursewareSyncManager, then reloads files and menus and hides the editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using fastJSON;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;


namespace DalviTra
{
    /// <summary>
    /// Both the singleton and the commands share one working tree, one deletion list and one label,
    /// so Show must run before any command or save is used.
    /// </summary>
    public class SmartBookMenuEditVM: SmartCoursewareBaseVM, IHomeAlert
    {
        protected static SmartBookMenuEditVM instance;
        public static SmartBookMenuEditVM Instance
        {
            // The first read creates the instance and every later read returns that same object.
            get { return instance ?? (instance = new SmartBookMenuEditVM()); }
        }

        /// <summary>
        /// Set by Show to the "new" label when the book's only root has id "0", and to the "edit"
        /// label otherwise; SaveBookMenus uses it to pick the dialog text, and OnSaveDialogResult
        /// puts it into the loading and result messages.
        /// </summary>
        private string _currentTipsContent;

        /// <summary>
        /// Becomes true when a deleted entry matches a leaf of the book's stored menus that has
        /// files, and stays true until Show resets it; it decides whether the edit dialog shows a
        /// warning detail.
        /// </summary>
        private bool _currentDeleteMenusHaveFiles;
        /// <summary>
        /// Stored by Show and invoked by Hide, whether the editor closed through cancel or after a
        /// successful save.
        /// </summary>
        private Action finishCallback;

        private SmartBookDbModel _book;

        /// <summary>
        /// The book under edit; its menus remain the stored tree while CurrentBookMenusbook holds
        /// the working copy, until OnSaveDialogResult assigns the copy back.
        /// </summary>
        public SmartBookDbModel Book
        {
            get => _book;
            set => Set(ref _book, value);
        }

        private bool _isShowButton;

        public bool IsShowButton
        {
            // The getter ignores the backing field and is true only for a tree of exactly one root
            // with no children, at depth 0 and parent_id 0; commands raise a change for this name
            // so that bindings read it again.
            get => CurrentBookMenusbook.Count == 1 && CurrentBookMenusbook[0].menus.Count == 0 && CurrentBookMenusbook[0].CurrentNode == 0 && CurrentBookMenusbook[0].parent_id == 0;
            set => Set(ref _isShowButton, value);
        }

        /// <summary>
        /// Invoked after every assignment to IsShow.
        /// </summary>
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }


        private ObservableCollection<CoursewareBookMenu> _currentBookMenusbook;

        /// <summary>
        /// The working tree that all editing commands change; SetCurrentData replaces it with a
        /// fresh deep copy on each Show.
        /// </summary>
        public ObservableCollection<CoursewareBookMenu> CurrentBookMenusbook
        {
            get => _currentBookMenusbook;
            set => Set(ref _currentBookMenusbook, value);
        }

        /// <summary>
        /// Entries removed by the delete command, each held once and marked with UpdateType 3; it
        /// is sent as delete_menus on save and cleared by SetCurrentData.
        /// </summary>
        private ObservableCollection<CoursewareBookMenu> _currentdeleteBookMenus = new ObservableCollection<CoursewareBookMenu>();

        public ObservableCollection<CoursewareBookMenu> CurrentdeleteBookMenus
        {
            get => _currentdeleteBookMenus;
            set => Set(ref _currentdeleteBookMenus, value);
        }

        private bool isShow;

        public bool IsShow
        {
            get => isShow;
            set
            {
                Set(ref isShow, value);
                // This runs even when Set found the value unchanged, so listeners hear about every
                // assignment.
                IsShowChangedEvent?.Invoke();
            }
        }


        public SmartBookMenuEditVM()
        {
            _questioncontent = string.Empty;
            _questionDetail = string.Empty;
            _currentTipsContent = string.Empty;
            // Subscribes to InsertSiblingNodes, the one event id that ProcessEvent below acts on.
            Register(new List<Object>()
            {
                SmartBlockEvents.InsertSiblingNodes,

            });
        }


        private bool CheckCoursewareBookMenuList(List<CoursewareBookMenu> menuList)
        {
            // Names from every level are compared as one flat list, so equal names under different
            // parents also count. For example, root "A" with child "B" beside a root "B" gives [B,
            // A, B], and the check is true.
            return GetCoursewareBookMenuNames(menuList).GroupBy(i => i).Where(g => g.Count() > 1).ToList().Count > 0;
        }

        /// <summary>
        /// Collects names depth first, listing an entry's descendants before its own name; a null
        /// or empty child list is skipped.
        /// </summary>
        private List<string> GetCoursewareBookMenuNames(List<CoursewareBookMenu> menuList)
        {
            List<string> nameList = new List<string>();
            foreach (var bookMenu in menuList)
            {
                if (bookMenu.menus != null && bookMenu.menus.Count != 0)
                {
                    nameList.AddRange(GetCoursewareBookMenuNames(bookMenu.menus.ToList()));
                }

                nameList.Add(bookMenu.name);
            }

            return nameList;
        }

        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            var msgId = msg.msgId;

            if (msgId is SmartBlockEvents)
            {
                var smartBlockEvents = (SmartBlockEvents)msgId;

                switch (smartBlockEvents)
                {
                    case SmartBlockEvents.InsertSiblingNodes:
                        // Data that is not a menu entry becomes null here, and AddPeerDirectory
                        // ignores null.
                        var currentNode = msg.data as CoursewareBookMenu;
                        AddPeerDirectory(currentNode);
                        break;
                    default:
                        break;
                }
            }
        }


        private string _questioncontent;
        private string _questionDetail;

        /// <summary>
        /// The element currently being dragged, taken as a ContentPresenter whose Tag holds the
        /// dragged menu entry; it is null when nothing is dragged or the element is of another
        /// type, and the drag commands then do nothing.
        /// </summary>
        private static ContentPresenter currentDragObject => CustomDragDropHelper.currentDragObject as ContentPresenter;

        private RelayCommand okCommand;
        public RelayCommand OkCommand {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(SaveBookMenus));
            }
        }

        /// <summary>
        /// Renumbers sort in place as 1..n within each sibling list, recursing into children, and
        /// returns the same list. For example, three roots get 1, 2 and 3, and the children of the
        /// second root start again at 1. If an exception occurs it is written out and the list is
        /// returned as far as it was renumbered.
        /// </summary>
        private ObservableCollection<CoursewareBookMenu> ListSort(ObservableCollection<CoursewareBookMenu> list)
        {
            try
            {
                int i = 1;
                foreach (var a in list)
                {
                    a.sort = i;
                    if (a.menus.Count > 0)
                    {
                        a.menus = ListSort(a.menus);
                    }

                    i++;
                }

                return list;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return list;
            }
        }


        /// <summary>
        /// Looks for the deleted entry among the leaves of the book's stored menus and reports
        /// whether a matching leaf has files. Matching uses id, because the deleted entry comes
        /// from the deep copy and is a separate object. Entries that have children are searched
        /// through, not compared themselves, and for a deleted entry with children each of its
        /// descendants is checked the same way.
        /// </summary>
        private bool CurrentDeleteMenusHaveFile(ObservableCollection<CoursewareBookMenu> bookMenus, CoursewareBookMenu listBookMenu)
        {
            if (listBookMenu.menus.Count == 0)
            {
                foreach (var bookMenu in bookMenus)
                {
                    if (bookMenu.menus.Count > 0)
                    {
                        if (CurrentDeleteMenusHaveFile(bookMenu.menus, listBookMenu))
                        {
                            return true;
                        }
                    }
                    else if (listBookMenu.id == bookMenu.id)
                    {
                        // Returns as soon as the first matching leaf is found, whether or not it
                        // has files.
                        return bookMenu.files.Count > 0;
                    }
                }
            }
            else
            {
                foreach (var bookMenu in listBookMenu.menus)
                {
                    foreach (var menu in bookMenus)
                    {
                        if (menu.menus.Count > 0)
                        {
                            if (CurrentDeleteMenusHaveFile(menu.menus, bookMenu))
                            {
                                return true;
                            }
                        }
                        else if (bookMenu.id == menu.id && menu.files.Count > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private RelayCommand cancelCommand;

        public RelayCommand CancelCommand
        {
            // Closing without saving leaves the book's menus as they were, since only the copy was
            // edited; the finish callback still runs.
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(() => { Hide(); })); }
        }

        private RelayCommand<CoursewareBookMenu> clickTreeItemAddPeerCommand;

        public RelayCommand<CoursewareBookMenu> ClickTreeItemAddPeerCommand
        {
            get { return clickTreeItemAddPeerCommand ?? (clickTreeItemAddPeerCommand = new RelayCommand<CoursewareBookMenu>(AddPeerDirectory)); }
        }

        private RelayCommand<object> clickTreeItemAddChildrenCommand;

        public RelayCommand<object> ClickTreeItemAddChildrenCommand
        {
            get
            {
                return clickTreeItemAddChildrenCommand ?? (clickTreeItemAddChildrenCommand = new RelayCommand<object>((obj) =>
                {
                    // Any parameter that is not a menu entry is ignored.
                    if (!(obj is CoursewareBookMenu currentNode))
                    {
                        return;
                    }
                    // Pauses before taking a timestamp string as LocalId; ParentNode and the drag
                    // commands find entries by LocalId, so two entries sharing one would be mixed
                    // up.
                    System.Threading.Thread.Sleep(15);
                    // New entries carry id "0" and UpdateType 1; the child is one level deeper
                    // than its parent and is appended last, and its sort of 1 is replaced by
                    // ListSort on save.
                    var newBookMenu = new CoursewareBookMenu()
                    {
                        id = "0",
                        LocalId = TimeHelper.GetTimeFormatString(false) ?? string.Empty,
                        name = "默认子目录",
                        UpdateType = 1,
                        sort = 1,
                        CurrentNode = currentNode.CurrentNode + 1,
                        IsSelected = true
                    };
                    currentNode.IsCheckedAddItem = false;
                    currentNode.menus.Add(newBookMenu);
                    RaisePropertyChanged("IsShowButton");
                }));
            }
        }


        private RelayCommand<object> clickTreeItemDeleteCommand;

        public RelayCommand<object> ClickTreeItemDeleteCommand
        {
            get
            {
                return clickTreeItemDeleteCommand ?? (clickTreeItemDeleteCommand = new RelayCommand<object>((obj) =>
                {
                    if (!(obj is CoursewareBookMenu item))
                    {
                        return;
                    }

                    //当前为根节点且为最后一个根节点阻止删除
                    if (ParentNode(CurrentBookMenusbook, item.LocalId) == null && CurrentBookMenusbook.Count == 1)
                    {
                        TipManager.Tips("删除失败，至少保留一个根目录...");
                        return;
                    }

                    item.UpdateType = 3;
                    var parentNode = ParentNode(CurrentBookMenusbook, item.LocalId);
                    // Entries with a parent leave that parent's list; any other entry is taken
                    // from the root list. Its children go with it and are not added to the
                    // deletion list on their own.
                    if (parentNode != null && parentNode.menus.Count > 0)
                    {
                        parentNode.menus.Remove(item);
                    }
                    else
                    {
                        CurrentBookMenusbook.Remove(item);
                    }

                    if (!CurrentdeleteBookMenus.Contains(item))
                    {
                        CurrentdeleteBookMenus.Add(item);
                    }

                    // Once true, the flag is not checked again; only entries from the stored menus
                    // can match, so an entry added in this session never sets it.
                    if (!_currentDeleteMenusHaveFiles)
                    {
                        _currentDeleteMenusHaveFiles = CurrentDeleteMenusHaveFile(Book.menus, item);
                    }
                    RaisePropertyChanged("IsShowButton");
                }));
            }
        }


        private RelayCommand<CoursewareBookMenu> shapeLayerTopCommand;

        public RelayCommand<CoursewareBookMenu> ShapeLayerTopCommand
        {
            get
            {
                // Handles a drop on the upper part of a target: the dragged entry is placed before
                // the target when both share a parent, and otherwise into the target's parent
                // list.
                return shapeLayerTopCommand ?? (shapeLayerTopCommand = new RelayCommand<CoursewareBookMenu>((CoursewareBookMenu todata) =>
                {
                    if (currentDragObject == null)
                    {
                        return;
                    }
                    CoursewareBookMenu fromdata = (CoursewareBookMenu)currentDragObject.Tag;

                    var fromParent = ParentNode(CurrentBookMenusbook, fromdata.LocalId);
                    var toParent = ParentNode(CurrentBookMenusbook, todata.LocalId);

                    if (toParent == fromParent)
                    {
                        //同级添加
                        if (fromParent == null)
                        {
                            //最根添加
                            int toIndex = CurrentBookMenusbook.IndexOf(todata);
                            int fromIndex = CurrentBookMenusbook.IndexOf(fromdata);
                            CurrentBookMenusbook.Remove(fromdata);
                            if (toIndex > fromIndex)
                            {
                                // The target shifted down one after the removal, so inserting at
                                // toIndex - 1 lands just before it.
                                CurrentBookMenusbook.Insert(toIndex - 1, fromdata);
                            }
                            else
                            {
                                // The target sat before the dragged entry, so the removal did not
                                // shift it; for example, with the target at 1 and the dragged
                                // entry at 4, inserting at 1 puts the entry above the target,
                                // which moves to 2.
                                CurrentBookMenusbook.Insert(toIndex, fromdata);
                            }

                            foreach (var item in CurrentBookMenusbook)
                            {
                                // Every entry in the list is re-marked: 1 when it still has id
                                // "0", otherwise 2.
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                        else
                        {
                            // Both entries share this parent here, so the indexes are taken from
                            // fromParent and the move happens in the same list.
                            int toIndex = fromParent.menus.IndexOf(todata);
                            int fromIndex = fromParent.menus.IndexOf(fromdata);
                            toParent.menus.Remove(fromdata);
                            if (toIndex > fromIndex)
                            {
                                toParent.menus.Insert(toIndex - 1, fromdata);
                            }
                            else
                            {
                                toParent.menus.Insert(toIndex, fromdata);
                            }
                            foreach (var item in toParent.menus)
                            {
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                    }
                    else
                    {
                        //异级添加
                        bool isParent = FromDataIsParent(fromdata, todata.LocalId);
                        if (isParent)
                        {
                            TipManager.Tips("父级不允许添加到他的子项中...");
                            return;
                        }

                        // The dragged entry is taken out of whichever list holds it, the root list
                        // or its parent's children, before it is inserted again.
                        fromdata.UpdateType = fromdata.id == "0" ? 1 : 2;
                        if (fromParent == null)
                        {
                            //删除本级项
                            CurrentBookMenusbook.Remove(fromdata);
                        }
                        else
                        {
                            if (toParent == null)
                            {
                                fromParent?.menus.Remove(fromdata);
                            }
                            else
                            {
                                fromParent?.menus.Remove(fromdata);
                            }
                        }

                        if (toParent == null)
                        {
                            //添加到同级
                            CurrentBookMenusbook.Insert(0, fromdata);
                            foreach (var item in CurrentBookMenusbook)
                            {
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                        else
                        {
                            var toIndex = toParent.menus.IndexOf(todata) == -1 ? 0 : toParent.menus.IndexOf(todata);
                            // The dragged entry goes into the target's parent, just before the
                            // target, falling back to 0 when the target is not found.
                            toParent.menus.Insert(toIndex, fromdata);

                            foreach (var data in toParent.menus)
                            {
                                data.UpdateType = data.id == "0" ? 1 : 2;
                            }
                        }
                    }

                    // Depths are recomputed over the whole tree because the move may have changed
                    // the entry's level; parent_id is left for SetUpDataMenusParentId to set on
                    // save.
                    SetCurrentNode(CurrentBookMenusbook);
                }));
            }
        }

        private RelayCommand<CoursewareBookMenu> shapeLayerBottomCommand;

        public RelayCommand<CoursewareBookMenu> ShapeLayerBottomCommand
        {
            get
            {
                // Handles a drop on the lower part of a target: the dragged entry goes after the
                // target when both share a parent, and otherwise becomes the target's first child.
                return shapeLayerBottomCommand ?? (shapeLayerBottomCommand = new RelayCommand<CoursewareBookMenu>((CoursewareBookMenu todata) =>
                {
                    if (currentDragObject == null)
                    {
                        return;
                    }
                    CoursewareBookMenu fromdata = (CoursewareBookMenu)currentDragObject.Tag;

                    var fromParent = ParentNode(CurrentBookMenusbook, fromdata.LocalId);
                    var toParent = ParentNode(CurrentBookMenusbook, todata.LocalId);

                    if (toParent == fromParent)
                    {
                        //同级添加
                        if (fromParent == null && toParent == null)
                        {
                            int toIndex = CurrentBookMenusbook.IndexOf(todata);
                            int fromIndex = CurrentBookMenusbook.IndexOf(fromdata);

                            CurrentBookMenusbook.Remove(fromdata);
                            // Dropping on the lower half places the entry after the target. When
                            // the target sat before it, the removal did not shift the target, so
                            // toIndex + 1 is just below it. For example, with to at 1 and from at
                            // 4, the entry is inserted at 2.
                            if (toIndex < fromIndex)
                            {
                                CurrentBookMenusbook.Insert(toIndex + 1, fromdata);
                            }
                            else
                            {
                                // The target sat after the dragged entry and moved up one on the
                                // removal, so toIndex is now just below it; for example, with the
                                // dragged entry at 1 and the target at 3, the target moves to 2
                                // and the entry is inserted at 3.
                                CurrentBookMenusbook.Insert(toIndex, fromdata);
                            }
                            foreach (var item in CurrentBookMenusbook)
                            {
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                        else
                        {
                            // Both entries share this parent here, so the indexes are taken from
                            // fromParent and the move happens in the same list.
                            int toIndex = fromParent.menus.IndexOf(todata);
                            int fromIndex = fromParent.menus.IndexOf(fromdata);

                            toParent.menus.Remove(fromdata);
                            if (toIndex > fromIndex)
                            {
                                // The target moved up one on the removal, so toIndex lands just
                                // after it.
                                toParent.menus.Insert(toIndex, fromdata);
                            }
                            else
                            {
                                // Keeps the insert index no larger than the list's count after the
                                // removal, which Insert requires.
                                if (toIndex + 1 > toParent.menus.Count)
                                {
                                    toParent.menus.Insert(toIndex, fromdata);
                                }
                                else
                                {
                                    toParent.menus.Insert(toIndex + 1, fromdata);
                                }
                            }

                            foreach (var item in toParent.menus)
                            {
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                    }
                    else
                    {
                        // Refuses a move that would put an entry inside its own subtree.
                        bool isParent = FromDataIsParent(fromdata, todata.LocalId);
                        if (isParent)
                        {
                            TipManager.Tips("父级不允许添加到他的子项中...");
                            return;
                        }

                        fromdata.UpdateType = fromdata.id == "0" ? 1 : 2;
                        if (fromParent == null)
                        {
                            //删除本级项
                            CurrentBookMenusbook.Remove(fromdata);
                        }
                        else
                        {
                            if (toParent == null)
                            {
                                fromParent?.menus.Remove(fromdata);
                            }
                            else
                            {
                                fromParent?.menus.Remove(fromdata);
                            }
                        }

                        // With different parents, the dragged entry becomes the target's first
                        // child instead of its sibling.
                        todata.menus.Insert(0, fromdata);
                        foreach (var item in todata.menus)
                        {
                            item.UpdateType = item.id == "0" ? 1 : 2;
                        }
                    }

                    SetCurrentNode(CurrentBookMenusbook);
                }));
            }
        }

        private RelayCommand<CoursewareBookMenu> bookMenuBottomLayerLeftCommand;

        public RelayCommand<CoursewareBookMenu> BookMenuBottomLayerLeftCommand
        {
            get
            {
                // Moves an entry up one level, but only when it is dropped onto itself; any other
                // target shows the invalid-drag tip.
                return bookMenuBottomLayerLeftCommand ?? (bookMenuBottomLayerLeftCommand = new RelayCommand<CoursewareBookMenu>((CoursewareBookMenu todata) =>
                {
                    if (currentDragObject == null)
                    {
                        return;
                    }

                    CoursewareBookMenu fromdata = (CoursewareBookMenu)currentDragObject.Tag;
                    var fromParentData = ParentNode(CurrentBookMenusbook, fromdata.LocalId);
                    var toParentData = ParentNode(CurrentBookMenusbook, todata.LocalId);

                    bool isToParentData = FromDataIsParent(fromdata, todata.LocalId);
                    if (isToParentData)
                    {
                        TipManager.Tips("父级不允许添加到他的子项中...");
                        return;
                    }

                    if (fromdata.LocalId == todata.LocalId)
                    {
                        fromdata.UpdateType = fromdata.id == "0" ? 1 : 2;
                        // A null parent means the entry is already at root level, so nothing
                        // moves.
                        if (toParentData == todata || toParentData == null)
                        {
                            TipManager.Tips("当前目录已经是根目录...");
                            return;
                        }

                        var toGrandparentData = ParentNode(CurrentBookMenusbook, toParentData.LocalId);

                        // The parent is a root, so the entry joins the root list just before its
                        // former parent. For example, root R at index 2 with child C gives C at 2
                        // and R at 3.
                        if (toGrandparentData == null)
                        {
                            fromdata.parent_id = 0;
                            toParentData.menus.Remove(fromdata);
                            var index = CurrentBookMenusbook.IndexOf(toParentData) == -1 ? 0 : CurrentBookMenusbook.IndexOf(toParentData);
                            CurrentBookMenusbook.Insert(index, fromdata);
                            foreach (var item in CurrentBookMenusbook)
                            {
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                        else
                        {
                            // Otherwise the entry joins the grandparent's list before its former
                            // parent and takes the grandparent's id as parent_id, which is 0 when
                            // the grandparent still has id "0".
                            toParentData.menus.Remove(fromdata);
                            var index = toGrandparentData.menus.IndexOf(toParentData) == -1 ? 0 : toGrandparentData.menus.IndexOf(toParentData);
                            fromdata.parent_id = Convert.ToInt32(toGrandparentData.id);
                            toGrandparentData.menus.Insert(index, fromdata);
                            foreach (var item in toGrandparentData.menus)
                            {
                                item.UpdateType = item.id == "0" ? 1 : 2;
                            }
                        }
                    }
                    else
                    {
                        TipManager.Tips("无效拖拽...");
                    }

                    SetCurrentNode(CurrentBookMenusbook);
                }));
            }
        }

        /// <summary>
        /// Searches depth first by LocalId and returns the list owner that holds the match. It
        /// returns null both for a root entry and for an id that is not found, and callers treat
        /// null as the root list.
        /// </summary>
        private CoursewareBookMenu ParentNode(ObservableCollection<CoursewareBookMenu> moMenus, string currentId, CoursewareBookMenu fatherNodeMenu = null)
        {
            foreach (var bookMenu in moMenus)
            {
                if (bookMenu.LocalId == currentId)
                {
                    return fatherNodeMenu;
                }
                else
                {
                    if (bookMenu.menus.Count > 0)
                    {
                        var parent = ParentNode(bookMenu.menus, currentId, bookMenu);
                        if (parent != null)
                        {
                            return parent;
                        }
                    }
                }
            }

            return null;
        }

        public void RefreshDbCoursewareList()
        {
            // Needs Book set; loads the book's stored presentations, orders them by update_time,
            // and replaces the book's files with them.
            var list = dbCommand.QueryPresentationByBookId(Book.id);
            list.Sort((a, b) => a.update_time - b.update_time);//按时间正序
            Book.ClearFiles();//清空以前的数据
            Book.SetFiles(list);
        }


        private PresentationDbCommand dbCommand
        {
            get
            {
                // Each access builds a new command object bound to this view model.
                return new PresentationDbCommand(this);
            }
        }

        public void RefreshWebCoursewareList()
        {
            if (Book != null && Book.menus != null && Book.menus.Count > 0)
            {
                // Depths are set on the stored menus before the sync, and again after it because
                // the menus may be replaced.
                SetCurrentNode(Book.menus);
            }

            //检查本地课件与服务器课件差异化，修改删除状态
            new CoursewareSyncManager(this).UpdateBookCatalog(Book, (success) =>
            {
                //课件和课程书都更新完毕后
                if (success)
                {
                    // Only after a successful sync is the book read again; its menus are replaced
                    // only when the database returns a book, and the files are reloaded either
                    // way. On failure nothing more happens.
                    var dbBookDbModel = dbCommand.QueryBookById(Book.id);
                    if (dbBookDbModel != null)
                    {
                        //重新查询数据库
                        Book.menus = dbBookDbModel.menus;
                    }
                    //重新查询本地课件
                    RefreshDbCoursewareList();
                    SetCurrentNode(Book.menus);
                }
            });
        }

        private void SetCurrentData(SmartBookDbModel book)
        {
            Book = book;
            // The deep copy keeps every edit off Book.menus until a confirmed save assigns the
            // copy back.
            var books = JSON.DeepCopy(Book.menus.ToList());
            CurrentBookMenusbook = new ObservableCollection<CoursewareBookMenu>(books);
            SetCurrentNode(CurrentBookMenusbook);
            // Gives entries without a LocalId their own before any command looks them up, then
            // clears the deletions left from an earlier session; setting IsShow also fires
            // IsShowChangedEvent.
            SetCurrentDataParentId(CurrentBookMenusbook);
            CurrentdeleteBookMenus.Clear();
            IsShow = true;
        }

        /// <summary>
        /// Roots get depth 0 and each level below adds 1; a null child list is skipped.
        /// </summary>
        private void SetCurrentNode(ObservableCollection<CoursewareBookMenu> menus, int node = 0)
        {
            foreach (var bookMenu in menus)
            {
                bookMenu.CurrentNode = node;
                if (bookMenu.menus != null)
                {
                    SetCurrentNode(bookMenu.menus, node + 1);
                }
            }
        }


        /// <summary>
        /// Every entry without a LocalId gets a fresh timestamp-based one, with a short pause
        /// before each; existing LocalIds are kept.
        /// </summary>
        private void SetCurrentDataParentId(ObservableCollection<CoursewareBookMenu> data)
        {
            foreach (var item in data)
            {
                if (string.IsNullOrEmpty(item.LocalId))
                {
                    System.Threading.Thread.Sleep(5);
                    item.LocalId = TimeHelper.GetTimeFormatString(false) ?? string.Empty;
                }

                if (item.menus.Count > 0)
                {
                    SetCurrentDataParentId(item.menus);
                }
            }
        }

        /// <summary>
        /// Top-level entries get the given value, and each child list gets its parent's id
        /// converted to an int. For example, root id "12" gives its children parent_id 12, and a
        /// new root with id "0" gives its children 0; a null value, as for an empty tree, changes
        /// nothing.
        /// </summary>
        private void SetUpDataMenusParentId(ObservableCollection<CoursewareBookMenu> data, string parentId)
        {
            if (parentId == null)
            {
                return;
            }

            foreach (var item in data)
            {
                item.parent_id = Convert.ToInt32(parentId);
                if (item.menus.Count > 0)
                {
                    SetUpDataMenusParentId(item.menus, item.id);
                }
            }
        }

        /// <summary>
        /// True when the id appears anywhere among fromdata's descendants; fromdata's own LocalId
        /// is not compared.
        /// </summary>
        private bool FromDataIsParent(CoursewareBookMenu fromdata, string id)
        {
            foreach (var item in fromdata.menus)
            {
                if (item.LocalId == id)
                {
                    return true;
                }
                else if (FromDataIsParent(item, id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A nested entry gets its new sibling right after it in the same list; a root entry gets
        /// its new sibling appended at the end of the root list. Either way the new entry opens
        /// with its name editable.
        /// </summary>
        private void AddPeerDirectory(CoursewareBookMenu currentNode)
        {
            if (currentNode == null)
            {
                return;
            }

            var parentNode = ParentNode(CurrentBookMenusbook, currentNode.LocalId);
            if (parentNode != null)
            {
                var currentNodeIndex = parentNode.menus.IndexOf(currentNode);
                System.Threading.Thread.Sleep(5);

                var newBookMenu = new CoursewareBookMenu()
                {
                    id = "0",
                    LocalId = TimeHelper.GetTimeFormatString(false) ?? string.Empty,
                    name = "默认同级目录",
                    UpdateType = 1,
                    CurrentNode = currentNode.CurrentNode,
                    IsSelected = true
                };
                parentNode.menus.Insert(currentNodeIndex + 1, newBookMenu);
                currentNode.IsCheckedAddItem = false;
                newBookMenu.IsEnableNameEdit=true;
            }
            else
            {
                System.Threading.Thread.Sleep(5);
                var newBookMenu = new CoursewareBookMenu()
                {
                    id = "0",
                    LocalId = TimeHelper.GetTimeFormatString(false) ?? string.Empty,
                    name = "默认同级目录",
                    UpdateType = 1,
                    CurrentNode = currentNode.CurrentNode,
                    IsSelected = true
                };

                newBookMenu.IsEnableNameEdit=true;
                CurrentBookMenusbook.Add(newBookMenu);
            }

            currentNode.IsCheckedAddItem = false;
            RaisePropertyChanged("IsShowButton");
        }

        public override void Hide()
        {
            // The editor closes first, then the caller's finish callback runs.
            IsShow = false;
            finishCallback?.Invoke();
        }

        /// <summary>
        ///     显示书本目录编辑器
        /// </summary>
        /// <param name="book">一本书书</param>
        public void Show(SmartBookDbModel book, Action finish)
        {
            // An empty book gets a single default root and a tip, and the method returns without
            // opening the editor, so the caller has to call Show again. Otherwise the label is
            // picked, the tree is copied in, and the file flag is reset after the copy.
            finishCallback = finish;
            if (book.menus.Any())
            {
                if (book.menus.Count == 1)
                {
                    if (book.menus.FirstOrDefault()?.id == "0")
                    {
                        _currentTipsContent = "新增";
                    }
                    else
                    {
                        _currentTipsContent = "编辑";
                    }
                }
                else
                {
                    _currentTipsContent = "编辑";
                }

                SetCurrentData(book);
            }
            else
            {
                TipManager.Tips("请先创建课程书本目录");

                var bookmenu = new CoursewareBookMenu()
                {
                    id = "0",
                    LocalId = TimeHelper.GetTimeFormatString(false) ?? string.Empty,
                    name = "默认目录",
                    CurrentNode = 0,
                    UpdateType = 1,
                    sort = 1
                };
                book.menus = new ObservableCollection<CoursewareBookMenu>() { bookmenu };
                return;
            }
            _currentDeleteMenusHaveFiles = false;
            RaisePropertyChanged("IsShowButton");
        }

        private void SaveBookMenus()
        {
            // Duplicate names anywhere in the tree stop the save before anything is changed.
            if (CheckCoursewareBookMenuList(CurrentBookMenusbook.ToList()))
            {
                TipManager.Tips("书本目录不能重名,请修改后再试。");
                return;
            }

            if (_currentTipsContent.Equals("新增"))
            {
                _questioncontent = "确定保存该目录？";
                _questionDetail = "保存后即可在每个目录下添加相应的课件内容。";
            }
            else
            {
                _questioncontent = "确定更改该目录？";
                // The edit dialog shows the warning detail only when a deleted entry matched a
                // stored leaf that has files.
                _questionDetail = _currentDeleteMenusHaveFiles ? "更改后该目录下课件也会一并被更改，将无法恢复。" : string.Empty;
            }

            // Sort and parent_id are rewritten here, before confirmation, so a cancelled dialog
            // still leaves them on the working tree. Roots all take the first root's parent_id.
            CurrentBookMenusbook = new ObservableCollection<CoursewareBookMenu>(ListSort(CurrentBookMenusbook));
            SetUpDataMenusParentId(CurrentBookMenusbook, CurrentBookMenusbook.FirstOrDefault()?.parent_id.ToString());

            SmallFilletDialogManager.Show(_questioncontent, _questionDetail, "确认", "取消", OnSaveDialogResult);
        }

        private void OnSaveDialogResult(ClickResult select)
        {
            // Only the OK result goes on to the sync.
            if (select != ClickResult.OK)
                return;
            LoadingManager.Show("正在提交" + _currentTipsContent + "目录信息...");
            // The book takes the working tree and the deletion list before the sync, so after a
            // failure it already holds the edited menus while the editor stays open for a retry.
            this.Book.menus = CurrentBookMenusbook;
            Book.delete_menus = CurrentdeleteBookMenus;
            new CoursewareSyncManager(this).SyncBookMenuChange(Book, (success) =>
            {
                LoadingManager.Hide();
                if (success)
                {
                    TipManager.Tips("目录" + _currentTipsContent + "成功...");
                    // On success, other listeners hear DidFinishLoadDataEvent, the files and menus
                    // are reloaded, and the editor is hidden, which runs the finish callback.
                    MessengerHelper.Send(SmartBlockEvents.DidFinishLoadDataEvent, null);
                    RefreshDbCoursewareList();
                    RefreshWebCoursewareList();
                    Hide();
                }
                else
                {
                    TipManager.Tips("目录" + _currentTipsContent + "失败，请重试");
                }
            });
        }
    }
}
