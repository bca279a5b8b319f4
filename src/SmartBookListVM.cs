/*
 * View model for a book list screen. It reads books from a local database, either by the current
 * folder and grade or by a name search, and shows them with the largest update_time first. It also
 * asks a server sync for the current folder and reads the database again when that succeeds. A
 * context menu opens, edits, deletes or exports a book. Export walks the book's menu tree to
 * create folders and queue files, then fetches and exports the files one at a time, sending
 * progress messages until the queue is empty or the export is cancelled.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace DalviTra
{
    public class SmartBookListVM : SmartCoursewareBaseVM
    {
        #region Singleton
        /// <summary>
        /// Backing field for the lazily created shared instance. The constructor is public, so
        /// other instances can still exist, and each one registers for the curriculum event.
        /// </summary>
        protected static SmartBookListVM instance;
        public static SmartBookListVM Instance { get { return instance ?? (instance = new SmartBookListVM()); } }
        #endregion

        /// <summary>
        /// Each read builds a new PresentationDbCommand bound to this view model, so every query
        /// below gets its own command object.
        /// </summary>
        PresentationDbCommand dbCommand { get { return new PresentationDbCommand(this); } }

        /// <summary>
        /// Grade filter choices. Each Id is a numeric string that int.Parse turns into the grade
        /// argument for the database queries, so every Id added here must parse as an integer.
        /// </summary>
        public List<ComboxItemModel> GradeList { get; set; } = new List<ComboxItemModel>
        {
            new ComboxItemModel { Name = "全部年级", Id = "0" },
            new ComboxItemModel { Name = "一年级", Id = "1" },
            new ComboxItemModel { Name = "二年级", Id = "2" },
            new ComboxItemModel { Name = "三年级", Id = "3" },
            new ComboxItemModel { Name = "四年级", Id = "4" },
            new ComboxItemModel { Name = "五年级", Id = "5" },
            new ComboxItemModel { Name = "六年级", Id = "6" }
        };
        public ComboxItemModel gradeSelect;
        /// <summary>
        /// Falls back to the first GradeList entry while nothing has been chosen, so the queries
        /// always have a grade Id to parse.
        /// </summary>
        public ComboxItemModel GradeSelect
        {
            get
            {
                if (gradeSelect == null)
                {
                    gradeSelect = GradeList[0];
                }
                return gradeSelect;
            }
            set
            {
                gradeSelect = value;
                RaisePropertyChanged("GradeSelect");
            }
        }

        ICoursewareFolder currentGroup;
        /// <summary>
        /// When no folder is set, the getter builds a default folder model with id 0 and parent_id
        /// -1000, and book queries, sync and book creation all use it. Setting a folder reloads the
        /// list at once from the database.
        /// </summary>
        public ICoursewareFolder CurrentGroup
        {
            get
            {
                if (currentGroup == null)
                {
                    currentGroup = new SmartPresentationGroupDbModel { id = 0, parent_id = -1000 };
                }
                return currentGroup;
            }
            set
            {
                currentGroup = value;
                RaisePropertyChanged("CurrentGroup");
                RefreshDbBookList();
            }
        }

        ObservableCollection<ICoursewareBook> bookList;
        public ObservableCollection<ICoursewareBook> BookList { get { return bookList; } set { Set(ref bookList, value); } }

        int _selectSubjectIndex;
        public int SelectSubjectIndex { get { return _selectSubjectIndex; } set { Set(ref _selectSubjectIndex, value); } }

        int _gradeCount;
        public int GradeCount { get { return _gradeCount; } set { Set(ref _gradeCount, value); } }

        ObservableCollection<SmartCourseEditionModel> gradeSoure;
        public ObservableCollection<SmartCourseEditionModel> GradeSoure { get { return gradeSoure; } set { Set(ref gradeSoure, value); } }

        int _selectGradeIndex;
        public int SelectGradeIndex { get { return _selectGradeIndex; } set { Set(ref _selectGradeIndex, value); } }

        int _versionCount;
        public int VersionCount { get { return _versionCount; } set { Set(ref _versionCount, value); } }

        ObservableCollection<SmartCourseEditionModel> versionSoure;
        public ObservableCollection<SmartCourseEditionModel> VersionSoure { get { return versionSoure; } set { Set(ref versionSoure, value); } }

        bool ifBookEmpty;
        public bool IfBookEmpty { get { return ifBookEmpty; } set { Set(ref ifBookEmpty, value); } }

        string emptyText;
        public string EmptyText { get { return emptyText; } set { Set(ref emptyText, value); } }

        string searchText;
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                // The early return means setting the same text again schedules no second search.
                if (searchText == value) return;
                searchText = value;
                RaisePropertyChanged("SearchText");

                // The search runs through TimerHelper.Deley with 400 and the key "BookSearch"
                // rather than inside the setter. The command ignores the text it receives and
                // reads SearchText again when it runs.
                TimerHelper.Deley(400, () =>
                {
                    SearchClick.Execute(value);
                }, "BookSearch");
            }
        }

        RelayCommand gradeSelectedChangeCommand;
        public RelayCommand GradeSelectedChangeCommand
        {
            get
            {
                return gradeSelectedChangeCommand ?? (gradeSelectedChangeCommand = new RelayCommand(() =>
                {
                    RefreshDbBookList();
                }, false));
            }
        }

        RelayCommand<string> searchClick;
        public RelayCommand<string> SearchClick
        {
            get
            {
                // The string argument is not used. RefreshDbBookList chooses between folder
                // listing and name search from the current SearchText.
                return searchClick ?? (searchClick = new RelayCommand<string>((text) =>
                {
                    RefreshDbBookList();
                }, false));
            }
        }

        RelayCommand closeClick;
        public RelayCommand CloseClick
        {
            get
            {
                // Clearing the text goes through the SearchText setter, so the scheduled refresh
                // then takes the folder listing branch.
                return closeClick ?? (closeClick = new RelayCommand(() =>
                {
                    SearchText = "";
                }, false));
            }
        }

        RelayCommand<SmartBookDbModel> openClick;
        public RelayCommand<SmartBookDbModel> OpenClick
        {
            get
            {
                // Loads the detail view model with the book before showing it, so the view opens
                // on that book's data.
                return openClick ?? (openClick = new RelayCommand<SmartBookDbModel>((book) =>
                {
                    SmartBookDetailVM.Instance.RefreshData(book);
                    SmartBookDetailVM.Instance.Show();
                }, false));
            }
        }

        RelayCommand newBookCommand;
        public RelayCommand NewBookCommand
        {
            get
            {
                return newBookCommand ?? (newBookCommand = new RelayCommand(() =>
                {
                    // Creates the new book in the current folder's id and reloads the list in the
                    // completion callback. The new book passed to that callback is not used
                    // directly.
                    SmartBookCreateVM.Instance.ShowWithCreate(CurrentGroup.id, book =>
                    {
                        RefreshDbBookList();
                    });
                }, false));
            }
        }

        RelayCommand newFolderCommand;
        public RelayCommand NewFolderCommand
        {
            get
            {
                return newFolderCommand ?? (newFolderCommand = new RelayCommand(() =>
                {
                }, false));
            }
        }

        RelayCommand<SmartBookDbModel> bookRightMenu;
        public RelayCommand<SmartBookDbModel> BookRightMenu
        {
            get
            {
                return bookRightMenu ?? (bookRightMenu = new RelayCommand<SmartBookDbModel>((book) =>
                {
                    // The switch below matches on these exact names, so a label changed here must
                    // also be changed in its case. The two -10 values are passed to
                    // RightMenuManager.Show together with the item list and handler.
                    RightMenuManager.Show(new List<ListAlertItem>
                    {
                        ListAlertItem.Common("编辑","",false),
                        ListAlertItem.Common("打开","",false),
                        ListAlertItem.Common("删除","",false),
                        ListAlertItem.Common("导出","",false)
                    },
                    (ListAlertItem menu) =>
                   {
                       // A name with no matching case does nothing.
                       switch (menu.Name)
                       {
                           case "编辑":
                               SmartBookCreateVM.Instance.ShowWithEdit(book);
                               break;
                           case "打开":
                               SmartBookDetailVM.Instance.RefreshData(book);
                               SmartBookDetailVM.Instance.Show();
                               break;
                           case "删除":
                               DeleteOneBook(book);
                               break;
                           case "导出":
                               ExportOneBook(book);
                               break;
                       }
                   }, -10, -10);
                }, false));
            }
        }


        /// <summary>
        /// FileCount is set once from the queue size and is the progress divisor. CompleteFileCount
        /// counts finished exports. ExportOneBook resets both before each export.
        /// </summary>
        public int FileCount;
        public int CompleteFileCount;

        /// <summary>
        /// Subscribes this instance to SECOND_LEVEL_CURRICULUM_SELECTED, which ProcessEvent handles
        /// below.
        /// </summary>
        public SmartBookListVM()
        {
            List<object> keysList = new List<object>() {
                SmartBlockEvents.SECOND_LEVEL_CURRICULUM_SELECTED
            };
            Register(keysList);
        }

        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            // Only SmartBlockEvents ids are handled here. Other ids are left to the base class.
            if (msg.msgId is SmartBlockEvents)
            {
                switch ((SmartBlockEvents)msg.msgId)
                {
                    case SmartBlockEvents.SECOND_LEVEL_CURRICULUM_SELECTED:
                        // Payloads that are not a SmartCourseEditionModel, and CurrentIndex values
                        // other than 0 or 1, change nothing.
                        if (msg.data is SmartCourseEditionModel model)
                        {
                            // CurrentIndex 0 is a subject selection. It replaces the grade list
                            // and drops the versions that belonged to the previous subject.
                            // CurrentIndex 1 is a grade selection and fills the versions.
                            if (model.CurrentIndex == 0)
                            {
                                GradeSoure = model.ChildModels;
                                GradeCount = model.ChildModels.Count;
                                SelectSubjectIndex = model.CourseIndex;
                                VersionCount = 0;
                                VersionSoure = null;
                            }
                            else if (model.CurrentIndex == 1)
                            {
                                VersionSoure = model.ChildModels;
                                VersionCount = model.ChildModels.Count;
                                SelectGradeIndex = model.CourseIndex;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The base Show runs first, then the list state is rebuilt each time the view is shown.
        /// </summary>
        public override void Show(bool ifRecord = true)
        {
            base.Show(ifRecord);

            ResetData();
        }

        public void ResetData()
        {
            // Clears the empty flag before reloading. The local read then sets it again, and a
            // successful sync later reloads a second time.
            IfBookEmpty = false;

            RefreshDbBookList();

            RefreshWebBookList();
        }

        /// <summary>
        /// 刷新列表数据，从本地数据库读取
        /// </summary>
        public void RefreshDbBookList()
        {
            // An empty or null search text lists the current folder for the selected grade. Any
            // other text searches by name within that grade and ignores the folder.
            if (string.IsNullOrEmpty(SearchText))
            {
                List<ICoursewareBook> books = dbCommand.QueryBookByGroupId(CurrentGroup.id, 0, int.Parse(GradeSelect.Id));
                // The comparer returns b minus a, which sorts by descending update_time. For
                // example, with a at 100 and b at 200 it returns 100, so a is placed after b.
                books.Sort((a, b) => b.update_time - a.update_time);
                // A new collection replaces BookList so the bound view is notified through Set.
                // The empty flag and text then follow its count.
                BookList = new ObservableCollection<ICoursewareBook>(books);
                if (BookList.Count == 0)
                {
                    IfBookEmpty = true;
                    EmptyText = "请创建课程";
                }
                else
                {
                    IfBookEmpty = false;
                }
            }
            else
            {
                // Search results use their own empty message, which is distinct from the folder
                // listing's message.
                List<ICoursewareBook> books = dbCommand.QueryBookByName(SearchText, int.Parse(GradeSelect.Id));
                books.Sort((a, b) => b.update_time - a.update_time);
                BookList = new ObservableCollection<ICoursewareBook>(books);
                if (BookList.Count == 0)
                {
                    IfBookEmpty = true;
                    EmptyText = "搜索结果为空";
                }
                else
                {
                    IfBookEmpty = false;
                }
            }

        }

        /// <summary>
        /// Same logic as the parameterless overload, except that the given text decides the branch
        /// and is used as the search term in place of SearchText.
        /// </summary>
        public void RefreshDbBookList(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                List<ICoursewareBook> books = dbCommand.QueryBookByGroupId(CurrentGroup.id, 0, int.Parse(GradeSelect.Id));
                books.Sort((a, b) => b.update_time - a.update_time);
                BookList = new ObservableCollection<ICoursewareBook>(books);
                if (BookList.Count == 0)
                {
                    IfBookEmpty = true;
                    EmptyText = "请创建课程";
                }
                else
                {
                    IfBookEmpty = false;
                }
            }
            else
            {
                List<ICoursewareBook> books = dbCommand.QueryBookByName(text, int.Parse(GradeSelect.Id));
                books.Sort((a, b) => b.update_time - a.update_time);
                BookList = new ObservableCollection<ICoursewareBook>(books);
                if (BookList.Count == 0)
                {
                    IfBookEmpty = true;
                    EmptyText = "搜索结果为空";
                }
                else
                {
                    IfBookEmpty = false;
                }
            }
        }

        /// <summary>
        /// 从服务器同步课程列表到本地，同步完成后再从本地读取
        /// </summary>
        public void RefreshWebBookList()
        {
            // Syncs the current folder from the server. Only a successful sync triggers a local
            // reload. On failure the list that is already shown stays as it is.
            CoursewareSyncManager syncManager = new CoursewareSyncManager(this);
            syncManager.UpdateGroup(CurrentGroup, (success) =>
            {
                if (success)
                {
                    RefreshDbBookList();
                }
            });
        }

        public void DeleteOneBook(ICoursewareBook book)
        {
            // Nothing happens unless the confirm dialog returns OK. The loading indicator is
            // hidden in the sync callback whether or not the sync succeeds.
            SmallFilletDialogManager.Show(
                 "确定删除该课程？",
                 "确认",
                 "取消",
                 (ClickResult select) =>
                 {
                     if (select == ClickResult.OK)
                     {
                         LoadingManager.Show("正在删除课件...");
                         CoursewareSyncManager syncManager = new CoursewareSyncManager(this);
                         syncManager.SyncRecycle(book, (success) =>
                        {
                            LoadingManager.Hide();
                            if (success)
                            {
                                TipManager.Tips("删除课件成功");
                                // On success the book is removed from the shown collection in
                                // place, without querying the database again.
                                BookList.Remove(book);
                            }
                            else
                            {
                                TipManager.Tips("删除课件失败，请重试");
                            }
                        });
                     }
                 });
        }

        public void ExportOneBook(SmartBookDbModel book)
        {
            // The export starts only when a folder is picked. Cancelling the dialog leaves all
            // export state untouched.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "请选择文件路径";

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                string foldPath = fbd.SelectedPath;
                // The book's courseware is fetched first. The folder work and the export then run
                // inside the callback on the returned book, using its NameText and menus.
                SmartBookDetailVM.Instance.RefreshWebCoursewareList(book, smartBook =>
                {
                    // Each book is exported into a subfolder named after the book under the chosen
                    // path.
                    if (!System.IO.Directory.Exists(foldPath + "\\" + smartBook.NameText))
                    {
                        System.IO.Directory.CreateDirectory(foldPath + "\\" + smartBook.NameText);
                    }

                    // Opens the export progress view and hands it a callback. When that callback
                    // runs, it sets isCancel and, if a file is being fetched at that moment, asks
                    // a sync manager to cancel that file.
                    MessengerHelper.Send(HomeEvents.PRESENTATION_EXPORT_VIEW_STATUS_OPEN, "Export", (object obj) =>
                    {
                        isCancel = true;
                        if (fileModel != null)
                        {
                            CoursewareSyncManager syncManager = new CoursewareSyncManager(this);
                            syncManager.CancelUpdate(fileModel);
                        }
                    });
                    // Counters, the cancel flag and the queue are reset before the walk. A
                    // previous run's leftover queue or cancel state would otherwise stop or
                    // inflate this export.
                    FileCount = 0;
                    CompleteFileCount = 0;
                    isCancel = false;
                    exportFileList.Clear();
                    ExportMenu(smartBook.menus.ToList(), foldPath + "\\" + smartBook.NameText);

                });
            }
        }

        /// <summary>
        /// The public entry marks the call as the outermost one, so the export starts after the
        /// whole tree has been queued.
        /// </summary>
        public void ExportMenu(List<CoursewareBookMenu> menus, string path, Action action = null)
        {
            ExportMenu(menus, path, action, true);
        }

        void ExportMenu(List<CoursewareBookMenu> menus, string path, Action action, bool start)
        {
            // Checked again at each menu and file, so a cancel stops both creating folders and
            // queuing files.
            if (isCancel)
            {
                return;
            }

            // Counts name collisions at this level only. For example, with two sibling menus named
            // A, the first creates A and the second creates A(1). Each nested call starts again at
            // 1.
            int index = 1;
            foreach (CoursewareBookMenu item in menus)
            {
                if (isCancel)
                {
                    break;
                }
                string menuPath = path + "\\" + item.name;
                if (!System.IO.Directory.Exists(menuPath))
                {
                    System.IO.Directory.CreateDirectory(menuPath);
                }
                else
                {
                    // Directory.CreateDirectory does nothing when the suffixed folder already
                    // exists, so files can land in a folder that is already there.
                    menuPath = menuPath + string.Format("({0})", index);
                    System.IO.Directory.CreateDirectory(menuPath);
                    index++;
                }

                foreach (ICoursewareFile courseware in item.files)
                {
                    if (isCancel)
                    {
                        break;
                    }
                    string fileName = courseware.name + ".qj";
                    string filePath = menuPath + "\\" + fileName;
                    // Maps each file to its target path ending in .qj. Dictionary.Add throws if
                    // the same file object is queued twice anywhere in the tree.
                    exportFileList.Add(courseware, filePath);
                }

                // Submenus are walked depth first into their own subfolder. Nested calls only make
                // their folders and queue their files; the outermost call starts the export.
                if (item.menus != null && item.menus.Count > 0)
                {
                    ExportMenu(item.menus.ToList(), menuPath, null, false);
                }
            }

            // Only the outermost call fixes FileCount and starts the export. Nested calls have
            // start set to false and return once their files are queued.
            if (start)
            {
                FileCount = exportFileList.Count;
                ExportFile();
            }
        }

        /// <summary>
        /// Shared export state. The cancel callback sets isCancel, and the walk and export loop
        /// read it. fileModel holds the file currently being fetched so that it can be cancelled.
        /// The dictionary is the queue of pending files with their paths.
        /// </summary>
        bool isCancel;
        ICoursewareFile fileModel;
        Dictionary<ICoursewareFile, string> exportFileList = new Dictionary<ICoursewareFile, string>();

        /// <summary>
        /// Exports one queued file per call and calls itself again from the export callback. Files
        /// therefore run one after another, never in parallel, until the queue is empty.
        /// </summary>
        public void ExportFile()
        {
            if (exportFileList.Count > 0)
            {
                // On cancel the queue is cleared and the recursive call reaches the empty branch,
                // which sends the export-over message.
                if (isCancel)
                {
                    exportFileList.Clear();
                    ExportFile();
                    return;
                }

                // Takes the first key of the dictionary and looks up its path, then records the
                // file so the cancel callback can reach it.
                ICoursewareFile file = exportFileList.Keys.ToList()[0];
                exportFileList.TryGetValue(file, out string path);
                fileModel = file;
                CoursewareSyncManager syncManager = new CoursewareSyncManager(this);
                // Fetches the file's courseware before zipping. The success flag is not checked,
                // so the export step runs after any completion that is not cancelled.
                syncManager.UpdateCourseware(file, (suc) =>
                 {
                     fileModel = null;
                     // A cancel during the fetch returns here without removing the file or calling
                     // ExportFile again.
                     if (isCancel)
                     {
                         return;
                     }
                     PresentationSaveManager.ExportQjFileToZip(file, path, (result, message) =>
                     {
                         CompleteFileCount++;

                         // Progress is a whole percentage truncated toward zero, for example 3 of
                         // 8 files done gives (int)(3 / 8.0 * 100) = 37. FileCount is the size of
                         // the queue when the outermost ExportMenu call finished, so it is the divisor
                         // for every file.
                         MessengerHelper.Send(HomeEvents.PRESENTATION_EXPORT_VIEW_PROGRESS, (int)((double)CompleteFileCount / FileCount * 100));
                         // The finished file is removed before the next call, so the recursion
                         // moves on and stops when the queue is empty.
                         exportFileList.Remove(file);
                         ExportFile();
                     });
                 }, null);
            }
            else
            {
                // Sent when the queue has emptied, either after the last file or after a cancel
                // cleared it. With no files queued at all it is sent at once, and the progress
                // division never runs.
                MessengerHelper.Send(HomeEvents.PRESENTATION_EXPORT_VIEW_OVER);
            }
        }
    }
}
