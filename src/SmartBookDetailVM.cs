/*
 * Drives the page that shows one smart courseware book: its menu tree of presentation files, the
 * selection state used in tool mode, and the actions on single files or on the selected set
 * (create, import, open, export, sync, move, copy, rename, delete, repair, share). RefreshData
 * sets Book, reloads its files from the local database, and then asks CoursewareSyncManager to
 * update the catalog from the server and reload again. Most actions hand work to
 * CoursewareSyncManager or CoursewareSyncHelper with callbacks, and batch actions count those
 * callbacks to decide when to hide the loading overlay and which tip to show. Selection lives in
 * each file's IsSelect flag, and CheckSelectedAll rolls it up into SelectedCount, IsChecked and
 * IsSelectedAll. Messages that arrive through ProcessEvent trigger reloads or a queued import, and
 * nearly every member reads Book, so Show or RefreshData must have set it first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Linq;
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    public class SmartBookDetailVM : SmartCoursewareBaseVM
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        protected static SmartBookDetailVM instance;

        /// <summary>
        /// Creates the view model on first access and returns that same object afterwards. The
        /// constructor is public, so other instances can still exist, and each one registers for
        /// messages on its own.
        /// </summary>
        public static SmartBookDetailVM Instance
        {
            get
            {
                return instance ?? (instance = new SmartBookDetailVM());
            }
        }

        /// <summary>
        /// An expression-bodied property, so every read creates a new PresentationDbCommand bound
        /// to this view model; no database command object is kept between calls.
        /// </summary>
        private PresentationDbCommand dbCommand => new PresentationDbCommand(this);

        /// <summary>
        /// Like dbCommand, every read creates a new CoursewareSyncHelper, so SyncOneFile and
        /// FixCommand each work with a fresh helper.
        /// </summary>
        private CoursewareSyncHelper syncHelper => new CoursewareSyncHelper(this);

        /// <summary>
        /// Registers the message and event ids this view model listens for. PptImportWithName and
        /// SmartPPTImportWhenOpen have no case in the switch below, so here only base.ProcessEvent
        /// handles them.
        /// </summary>
        public SmartBookDetailVM()
        {
            //注册消息或实践
            Register(new List<object>()
            {
                SmartBlockEvents.RefreshCoursewareList,
                WindowMessageType.CourseKillComplete,
                WindowMessageType.DalviTraRename,
                HomeEvents.PptImportWhenOpen,
                HomeEvents.PptImportWithName,
                HomeEvents.SmartPPTImportWhenOpen
            });
        }

        /// <summary>
        /// The base class handles the message first, and then the ids registered in the constructor
        /// are handled by the switch.
        /// </summary>
        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);

            switch (msg.msgId)
            {
                case SmartBlockEvents.RefreshCoursewareList:
                    RefreshDbCoursewareList();
                    break;
                case WindowMessageType.CourseKillComplete:
                case WindowMessageType.DalviTraRename:
                    // Reloading clears the book's files and fills them again, so it is skipped
                    // while any file is selected and while the page is not shown. This keeps a
                    // selection the user is working on from being reset by a rename or close
                    // elsewhere.
                    if (SelectedCount == 0 && IfShow)
                    {
                        RefreshDbCoursewareList();
                        RefreshWebCoursewareList();
                    }
                    break;
                case HomeEvents.PptImportWhenOpen:
                    // msg.data is expected to be a string array of file paths. A copy goes into a
                    // new list because AddOutCourseWare consumes its list by removing the head
                    // entry on each step, and the import counter starts at 1 out of the array
                    // length.
                    var paths = msg.data as string[];
                    AddOutCourseWare(new List<string>(paths), paths.Length, 1);
                    break;
            }
        }


        #region 页面数据

        /// <summary>
        /// The book currently displayed. Every list, menu and file operation in this class reads
        /// it, and RefreshData replaces it.
        /// </summary>
        private SmartBookDbModel _book;

        /// <summary>
        /// 当前数据
        /// </summary>
        public SmartBookDbModel Book
        {
            get { return _book; }
            set { Set(ref _book, value); }
        }

        private bool _isSelectedAll = false;

        /// <summary>
        /// The setter applies the value to every file in the tree through SelectedAll.
        /// CheckSelectedAll writes the backing field directly and raises the notification itself,
        /// so recounting never loops back into this setter.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return _isSelectedAll; }
            set
            {
                Set(ref _isSelectedAll, value);
                SelectedAll(value);
            }
        }

        private bool _isChecked = false;

        /// <summary>
        /// True while at least one file is selected; CheckSelectedAll sets it from SelectedCount.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(ref _isChecked, value); }
        }

        private bool _isShowTools = false;

        /// <summary>
        /// Tool mode, in which single clicks select files instead of waiting for a double click.
        /// Leaving tool mode clears all selections through IsShowToolsChange.
        /// </summary>
        public bool IsShowTools
        {
            get { return _isShowTools; }
            set
            {
                Set(ref _isShowTools, value);
                IsShowToolsChange(value);
            }
        }

        /// <summary>
        /// Only a change to false has an effect: every file is deselected and the counts are
        /// recomputed. Turning tool mode on leaves existing flags as they are.
        /// </summary>
        private void IsShowToolsChange(bool value)
        {
            if (!value)
            {
                SelectedAll(false);
            }
        }

        /// <summary>
        /// Number of files in the whole menu tree with IsSelect set. CheckSelectedAll recomputes it
        /// after every selection change, and ProcessEvent reads it to decide whether a reload is
        /// allowed.
        /// </summary>
        private int _selectedCount = 0;

        /// <summary>
        /// 选中的课件数量
        /// </summary>
        public int SelectedCount
        {
            get { return _selectedCount; }
            set { Set(ref _selectedCount, value); }
        }

        #endregion

        #region 事件绑定

        private RelayCommand backClick;

        public RelayCommand BackClick
        {
            get
            {
                // Returns to the book list by showing the list view model. This page's selection
                // is cleared through Hide only if the base Show of the other page calls it.
                return backClick ?? (backClick = new RelayCommand(() =>
                {
                    SmartBookListVM.Instance.Show();
                }));
            }
        }

        private RelayCommand addCoursewareClick;

        public RelayCommand AddCoursewareClick
        {
            get
            {
                // A book counts as having no real catalog when it has no menus, or only one menu
                // whose id is "0". In that case the user is told to create the catalog and the
                // menu editor opens. Otherwise the create dialog runs, then the duplicate-name
                // check, then CreateSmartPresentation.
                return addCoursewareClick ?? (addCoursewareClick = new RelayCommand(() =>
                {
                    //如果没有菜单
                    if (Book.menus == null || Book.menus.Count == 0 || Book.menus != null && Book.menus.Count == 1 && Book.menus.FirstOrDefault()?.id == "0")
                    {
                        TipManager.Tips("请先创建课程书本目录");
                        SmartBookMenuEditVM.Instance.Show(Book, () =>
                        {
                            SelectedAll(false);
                        });
                    }
                    else
                    {
                        SmartCoursewareCreateVM.Instance.Show(Book.id, Book.menus.ToList(), (Name, MenuSelect, IfEmbed) =>
                        {
                            ShowDialogReName(Name, (result, name) =>
                            {
                                if (result)
                                {
                                    // name is the value returned by ShowDialogReName, which may
                                    // already carry a numbered suffix such as "Unit (1)" when the
                                    // typed name was taken.
                                    CreateSmartPresentation(name, Book.id, MenuSelect, IfEmbed, (model) =>
                                    {
                                        // A null model means the server add failed;
                                        // CreateSmartPresentation has already removed the local
                                        // database row, so nothing needs to be added here.
                                        if (model == null)
                                            return;
                                        //添加本地数据
                                        Book.SetFiles(new List<ICoursewareFile> { model });

                                        //全选判断
                                        SelectedAll(false);
                                    });
                                }
                                
                            });
                        });
                    }
                }));
            }
        }

        private RelayCommand importPPTCommand;

        public RelayCommand ImportPPTCommand
        {
            get
            {
                // Opens a file picker limited to PPT files. A chosen path goes to the PPT import
                // view model together with the current book, and cancelling only hides the loading
                // overlay with a cancel message.
                return importPPTCommand ?? (importPPTCommand = new RelayCommand(() =>
                {
                    FileManager.ImportFileByType(FileManager.LocalFileType.Ppt, false, (path) =>
                    {
                        SmartCoursewareImportPPTVM.Instance.Show(Book, path);
                    }, () =>
                    {
                        LoadingManager.HideDelay("取消导入");
                    });
                }));
            }
        }

        private RelayCommand editInfoClick;

        public RelayCommand EditInfoClick
        {
            get
            {
                return editInfoClick ?? (editInfoClick = new RelayCommand(() =>
                {
                    // Opens the book info editor in edit mode; the callback only shows a success
                    // tip and does not reload the page.
                    SmartBookCreateVM.Instance.ShowWithEdit(Book, (book) =>
                    {
                        TipManager.Tips("编辑成功");
                    });
                }));
            }
        }

        private RelayCommand editMenuClick;

        public RelayCommand EditMenuClick
        {
            get
            {
                return editMenuClick ?? (editMenuClick = new RelayCommand(() =>
                {
                    // After the menu editor closes, the selection counts are recomputed, because
                    // editing menus can change which files are in the tree.
                    SmartBookMenuEditVM.Instance.Show(Book, RefreshSelectedAll);
                }));
            }
        }

        private RelayCommand<SmartPresentationDbModel> _leftClick;

        public RelayCommand<SmartPresentationDbModel> LeftClick
        {
            get
            {
                // Left clicks on a file go to FileClick, which either toggles selection or opens
                // the file depending on tool mode and double-click timing.
                return _leftClick ?? (_leftClick = new RelayCommand<SmartPresentationDbModel>(FileClick));
            }
        }

        /// <summary>
        /// Timestamp of the previous click, passed by reference to ClickHelper.IsDoubleClick in
        /// FileClick.
        /// </summary>
        private long lastClickTime = 0;

        /// <summary>
        /// sid of the file clicked last, so a double click is only recognised when both clicks land
        /// on the same file.
        /// </summary>
        private string lastClickTimeId = null;

        private RelayCommand<object> _rightClick;

        public RelayCommand<object> RightClick
        {
            get
            {
                return _rightClick ?? (_rightClick = new RelayCommand<object>(obj =>
                {
                    // The command parameter must be a FrameworkElement whose DataContext is the
                    // file; if it is not, the casts throw InvalidCastException.
                    var element = (FrameworkElement)obj;
                    var file = (SmartPresentationDbModel)element.DataContext;

                    RightMenuManager.Show(new List<ListAlertItem>
                    {
                        ListAlertItem.Common("制作"),
                        ListAlertItem.Common("导出"),
                        ListAlertItem.Common("移动"),
                        ListAlertItem.Common("删除"),
                        ListAlertItem.Common("重命名",line:true),
                        ListAlertItem.Common("课件同步"),
                        ListAlertItem.Common("课件修复",line:true),
                        ListAlertItem.Common("分享链接"),
                    }, 
                    menu =>
                    {
                        // Menu items are matched by their display names, so each case label must
                        // equal the text given to ListAlertItem.Common above.
                        switch (menu.Name)
                        {
                            case "重命名":
                                RenameCommand(file);
                                break;
                            case "制作":
                                OpenCourseware(file);
                                break;
                            case "移动":
                                MoveCommand(new List<SmartPresentationDbModel> { file });
                                break;
                            case "删除":
                                DeleteCommand(new List<SmartPresentationDbModel> { file });
                                break;
                            case "导出":
                                ExportCommand(new List<SmartPresentationDbModel> { file });
                                break;
                            case "课件同步":
                                // This is the single-file sync; it passes ifActiveOpen as true, so
                                // if the file is open in the player, that window is brought
                                // forward and the user is told to sync from the editing screen.
                                LoadingManager.Show("正在同步智能课件，请等待...",time:15);
                                SyncOneFile(file, (success) =>
                                {
                                    LoadingManager.HideDelay(success ? "同步成功" : "同步失败");
                                }, true);
                                break;
                            case "课件修复":
                                FixCommand(file);
                                break;
                            case "分享链接":
                                string shareUrl = string.Empty;

                                // A share string is built only when both the "data" and "resource"
                                // entries have URLs. For example, URLs a and b give "smartqj:a,b";
                                // if either is missing, an empty string goes to the share window,
                                // which still receives the sid and name.
                                var qjPath = file.resource.Find(e => e.name == "data")?.url;
                                var resourcePath = file.resource.Find(e => e.name == "resource")?.url;
                                if (!string.IsNullOrEmpty(qjPath) && !string.IsNullOrEmpty(resourcePath))
                                {
                                    shareUrl = "smartqj:" + qjPath + "," + resourcePath;
                                }

                                ShareConnectionWindowVM.Instance.ShowWindow(ShareUrlType.SmartPresentationUrl, file.sid, "", shareUrl, file.name);
                                break;
                        }
                    });
                }));
            }
        }

        private RelayCommand<SmartPresentationDbModel> _isItemClick;

        public RelayCommand<SmartPresentationDbModel> IsItemClick
        {
            get
            {
                // The command does not change the item. It only recomputes the counts from the
                // IsSelect flags as they stand when it runs.
                return _isItemClick ?? (_isItemClick = new RelayCommand<SmartPresentationDbModel>(item =>
                {
                    RefreshSelectedAll();
                }));
            }
        }

        private RelayCommand<object> _mouseLeftButtonDownCommand;

        public RelayCommand<object> MouseLeftButtonDownCommand
        {
            get
            {
                return _mouseLeftButtonDownCommand ?? (_mouseLeftButtonDownCommand = new RelayCommand<object>(obj =>
                {
                    // Clicking a menu node flips its expanded state; the parameter must be a
                    // CoursewareBookMenu, or the cast throws.
                    var menu = (CoursewareBookMenu)obj;
                    menu.IsExpanded = !menu.IsExpanded;
                }));
            }
        }


        private RelayCommand _deleteClick;

        public RelayCommand DeleteClick
        {
            get
            {
                return _deleteClick ?? (_deleteClick = new RelayCommand(() =>
                {
                    // Collects the selected files from the whole menu tree. The Cast requires
                    // every file in the tree to be a SmartPresentationDbModel and throws at ToList
                    // otherwise.
                    var selectList = GetAllFiles(Book)
                        .Where(t => t.IsSelect)
                        .Cast<SmartPresentationDbModel>()
                        .ToList();

                    if (selectList.Count == 0)
                    {
                        TipManager.Tips("请先选中课件");
                        return;
                    }

                    DeleteCommand(selectList);
                }));
            }
        }

        /// <summary>
        /// Asks for confirmation, then recycles each file on the server and removes it from the
        /// book only when its recycle succeeded. Callers pass a non-empty list; total is fixed
        /// before any callback runs.
        /// </summary>
        private void DeleteCommand(List<SmartPresentationDbModel> selectList)
        {
            int total = selectList.Count;
            //询问
            SmallFilletDialogManager.Show("确认删除选中的课件？", "确认", "取消", (select) =>
            {
                if (select != ClickResult.Yes)
                    return;

                //加载界面
                LoadingManager.Show("正在删除选中课件...", time: 15);

                // One CoursewareSyncManager serves every file in this batch. The callbacks share
                // cnt (successes) and done (all replies), and may arrive in any order.
                CoursewareSyncManager syncManager = new CoursewareSyncManager(this);
                int cnt = 0;
                int done = 0;
                //删除
                for (int i = 0; i < selectList.Count; i++)
                {
                    var smartPresentationDbModel = selectList[i];
                    syncManager.SyncRecycle(smartPresentationDbModel, (success) =>
                    {
                        done++;
                        if (success)
                        {
                            cnt++;
                            // Completion is judged by how many callbacks have come back, in any
                            // order; failures are reported once all have.
                            if (cnt >= total)
                            {
                                // With three files that all succeed, this branch runs on the third
                                // success. The tip and deselection come just before that last file
                                // is removed from the book below.
                                LoadingManager.Hide();
                                TipManager.Tips("删除完成");
                                SelectedAll(false);
                            }
                            // Failed files are never removed, so they stay in the tree for another
                            // attempt.
                            Book.DeleteFile(smartPresentationDbModel);
                        }
                        // Example: three files with one failure end with cnt 2 and done 3, so the
                        // tip reports 2 successes and 1 failure. When everything succeeds cnt
                        // equals total, so this branch is skipped and only the success tip above
                        // is shown.
                        if (done >= total && cnt < total)
                        {
                            LoadingManager.Hide();
                            TipManager.Tips(string.Format("删除失败,成功[{0}]个,失败:{1}个", cnt, total - cnt));
                        }
                    });
                }
            });
        }

        private RelayCommand _moveClick;

        public RelayCommand MoveClick
        {
            get
            {
                return _moveClick ?? (_moveClick = new RelayCommand(() =>
                {
                    var selectList = GetAllFiles(Book)
                        .Where(t => t.IsSelect)
                        .Cast<SmartPresentationDbModel>()
                        .ToList();


                    if (selectList.Count == 0)
                    {
                        TipManager.Tips("请先选中课件");
                        return;
                    }

                    MoveCommand(selectList);
                }));
            }
        }

        /// <summary>
        /// The move dialog starts on the menu of the first selected file; First throws on an empty
        /// list, which the callers prevent. After a move, files are reloaded from the local
        /// database and the counts are recomputed.
        /// </summary>
        private void MoveCommand(List<SmartPresentationDbModel> selectList)
        {
            string bookId = Book.id;
            string selectedItemMenuId = selectList.Select(t => t.menu_id).First();
            SmartCoursewareMoveVM.Instance.Show(bookId, selectedItemMenuId, selectList, Book.menus.ToList(), model =>
            {
                RefreshDbCoursewareList();
                RefreshSelectedAll();
            }, true);
        }

        private RelayCommand _exportClick;

        public RelayCommand ExportClick
        {
            get
            {
                return _exportClick ?? (_exportClick = new RelayCommand(() =>
                {
                    var selectList = GetAllFiles(Book)
                        .Where(t => t.IsSelect)
                        .Cast<SmartPresentationDbModel>()
                        .ToList();
                    if (selectList.Count == 0)
                    {
                        TipManager.Tips("请先选中课件");
                        return;
                    }

                    ExportCommand(selectList);
                }));
            }
        }

        /// <summary>
        /// The counters are doubles so the progress percentage divides without integer truncation.
        /// total shrinks for every skipped or failed file, so the final message fires when the
        /// successes equal the files still counted.
        /// </summary>
        private void ExportCommand(List<SmartPresentationDbModel> selectList)
        {
            double success_cnt = 0;
            double total = selectList.Count;
            //弹出选择保存地址
            string rootPath = FileManager.SelectedPathDialog(Environment.SpecialFolder.Desktop, true);
            // An empty folder result stops the export before any overlay is shown.
            if (string.IsNullOrEmpty(rootPath))
            {
                return;
            }

            // Any overlay already showing is hidden before the export overlay replaces it.
            LoadingManager.Hide();
            //加载界面
            LoadingManager.Show("正在导出智能课件，请等待...",true);
            string ext = ".qj";
            // Names of the .qj files already in the target folder, without extension; names given
            // in this run are added, so two exports never pick the same name.
            List<string> files = Directory.GetFiles(rootPath, "*" + ext).Select(Path.GetFileNameWithoutExtension).ToList();
            // A local helper shadows the syncHelper property, so one CoursewareSyncHelper serves
            // the whole loop.
            CoursewareSyncHelper syncHelper = new CoursewareSyncHelper(this);
            foreach (var file in selectList)
            {
                syncHelper.UpdateCourseware(file, (a) =>
                {
                    // UpdateCourseware may fetch the file from the server first. RefreshShow runs
                    // before unzip_path is checked, so the check sees the updated state.
                    file.RefreshShow();
                    // A file with no local unzip path after the update is skipped and left out of
                    // the total.
                    if (!string.IsNullOrEmpty(file.unzip_path))
                    {
                        string name = file.name;
                        int i = 1;
                        string shortName = name;
                        while (files.Contains(shortName))
                        {
                            // Example: if "Lesson" and "Lesson(1)" exist, the loop tries
                            // "Lesson(1)" and then settles on "Lesson(2)". The suffix is always
                            // added to the original name, not to the previous attempt.
                            shortName = $"{name}({i++})";
                        }
                        files.Add(shortName);
                        string newName = shortName + ext;
                        string path = Path.Combine(rootPath, newName);
                        PresentationSaveManager.ExportPresentation(file, path, (result, message) =>
                        {
                            if (result)
                            {
                                success_cnt++;
                                // Progress is successes over the current total. With four files,
                                // one skipped and two exported, this shows 2 / 3 * 100 formatted
                                // as "67".
                                LoadingManager.Change("课件" + newName + "  导出成功:" +
                                              (success_cnt / total * 100.0).ToString("0") + "%");
                            }
                            else
                            {
                                // A failed export leaves the total, so the remaining successes can
                                // still reach it and close the overlay.
                                total--;
                            }
                            if (success_cnt == total)
                            {
                                // The result callback may run off the UI thread, so the completion
                                // message is posted through DispatcherHelper.
                                DispatcherHelper.BeginInvoke(() =>
                                {
                                    LoadingManager.HideDelay($"全部课件导出完成:{success_cnt}/{total}");
                                });
                            }
                        });
                    }
                    else
                    {
                        // A skipped file is taken out of the total in the same way as a failed
                        // export, and it can be the last reply that closes the overlay.
                        total--;
                        if (success_cnt == total)
                        {
                            LoadingManager.HideDelay($"全部课件导出完成:{success_cnt}/{total}");
                        }
                    }
                });
            }
        }

        private RelayCommand _syncClick;

        public RelayCommand SyncClick
        {
            get
            {
                return _syncClick ?? (_syncClick = new RelayCommand(() =>
                {
                    var selectList = GetAllFiles(Book)
                        .Where(t => t.IsSelect)
                        .Cast<SmartPresentationDbModel>()
                        .ToList();

                    if (selectList.Count == 0)
                    {
                        TipManager.Tips("请先选中课件");
                        return;
                    }

                    SyncCommand(selectList);
                }));
            }
        }

        /// <summary>
        /// Syncs each selected file and shows one tip after the last reply. With five files of
        /// which four succeed, the tip reads "部分同步成功:4/5"; if all succeed, it reads "同步成功".
        /// </summary>
        private void SyncCommand(List<SmartPresentationDbModel> selectList)
        {
            LoadingManager.Show("正在同步智能课件，请等待...",time:15);

            int success_cnt = 0;
            int count = 0;
            int total = selectList.Count;

            foreach (var file in selectList)
            {
                // ifActiveOpen is false here, so files open in the player are neither activated
                // nor announced. SyncOneFile reports them as successes without syncing them.
                SyncOneFile(file, success =>
                {
                    if (success)
                    {
                        success_cnt++;
                        Console.WriteLine("课件[" + file.name + "]已同步");
                    }

                    count++;

                    if (count >= total)
                    {
                        LoadingManager.Hide();
                        TipManager.Tips(count == success_cnt ? "同步成功" : $"部分同步成功:{success_cnt}/{total}");
                    }
                }, false);
            }
        }

        /// <summary>
        /// Asks the running player processes whether file.sid is open and only syncs when none says
        /// yes. An empty answer list counts as not open.
        /// </summary>
        private void SyncOneFile(SmartPresentationDbModel file, Action<bool> finish, bool ifActiveOpen = false)
        {
            //先向播放器询问是否正在打开
            WindowAskHelper.AskToDalviTraPresentation(WindowAskType.PresentationIfOpened, file.sid, (answers) =>
            {
                var isOpen = false;
                foreach (var answer in answers)
                {
                    // The first answer with content true marks the file as open and ends the loop;
                    // when activation is requested, that process's window is activated after a 200
                    // ms delay.
                    if (answer.content)
                    {
                        isOpen = true;

                        if (ifActiveOpen)
                        {
                            TimerHelper.Deley(200, () =>
                            {
                                WindowActiveHelper.Active(answer.process_id);
                            });
                        }

                        break;
                    }
                }

                if (!isOpen)
                {
                    syncHelper.Sync(file, (success) =>
                    {
                        finish?.Invoke(success);
                    });
                }
                else
                {
                    // An open file is reported as success so batch counts still finish. The actual
                    // sync is left to the editing screen, as the tip says.
                    finish?.Invoke(true);
                    if (ifActiveOpen)
                    {
                        TipManager.Tips("课件正在打开中，请在制作界面同步课件");
                    }
                }
            });
        }

        private RelayCommand _copyClick;

        public RelayCommand CopyClick
        {
            get
            {
                return _copyClick ?? (_copyClick = new RelayCommand(() =>
                {
                    //选中的课件
                    var selectList = GetAllFiles(Book)
                        .Where(t => t.IsSelect)
                        .Cast<SmartPresentationDbModel>()
                        .ToList();

                    if (selectList.Count == 0)
                    {
                        TipManager.Tips("请先选中课件");
                        return;
                    }

                    CopyCommand(selectList);
                }));
            }
        }

        /// <summary>
        /// Same flow as MoveCommand, but through the copy dialog. The starting menu comes from the
        /// first selected file, and the list is reloaded afterwards.
        /// </summary>
        private void CopyCommand(List<SmartPresentationDbModel> selectList)
        {
            string bookId = Book.id;
            string selectedItemMenuId = selectList.Select(t => t.menu_id).First();
            SmartCoursewareCopyVM.Instance.Show(bookId, selectedItemMenuId, selectList, Book.menus.ToList(), model =>
            {
                RefreshDbCoursewareList();
                RefreshSelectedAll();
            }, true);
        }

        private RelayCommand _renameClick;

        public RelayCommand RenameClick
        {
            get
            {
                // Renaming only starts when exactly one file is selected; zero or several selected
                // files make the click do nothing.
                return _renameClick ?? (_renameClick = new RelayCommand(() =>
                {
                    //选中的课件
                    var allList = GetAllFiles(Book);
                    if (allList.Count == 0)
                    {
                        return;
                    }
                    var selectList = allList
                        .Where(t => t.IsSelect)
                        .Cast<SmartPresentationDbModel>()
                        .ToList();

                    if (selectList.Count == 1)
                    {
                        RenameCommand(selectList[0]);
                    }
                }));
            }
        }

        /// <summary>
        /// oName is kept so the name can be restored when the server rename fails. NameText is
        /// changed before syncing, so the list shows the new name at once.
        /// </summary>
        private void RenameCommand(SmartPresentationDbModel file)
        {
            //打开重命名界面
            string oName = file.NameText;
            SmartCoursewareReNameVM.Instance.Show(file, (reName) =>
            {
                //查重
                List<ICoursewareFile> allList = GetAllFiles(Book);
                // The file being renamed is taken out of the candidates by sid, so keeping its own
                // name does not count as a duplicate.
                allList.Remove(allList.Find(e => e.sid == file.sid));
                if (allList.Find(e => e.NameText == reName) != null)
                {
                    //检测到本地有相同的课件存在，提示用户是否重命名
                    string newRename = ReName(allList, reName);
                    //显示界面
                    SmallFilletDialogVM.Instance.Show("名为\"" + reName + "\"的课件已存在,是否重命名为\"" +
                                                      newRename +
                                                      "\"", "确定", "取消", (res) =>
                                                        {
                                                            // Only on confirmation is the suggested name applied
                                                            // and synced. Declining restores oName, and the file
                                                            // has not been renamed at that point.
                                                            if (res == ClickResult.Yes)
                                                            {
                                                                file.NameText = newRename;
                                                                new CoursewareSyncManager(this).SyncNameChange(file,
                                                                    (success) =>
                                                                    {
                                                                        if (success)
                                                                        {
                                                                            TipManager.Tips("重命名成功");
                                                                            // After a successful server rename, the new name and
                                                                            // sid are sent to the player, so an open window of
                                                                            // this file can update its title.
                                                                            WindowMessageHelper.SendToDalviTraPresentation(
                                                                                    WindowMessageType.DalviTraRename,
                                                                                    file.NameText, file.sid);
                                                                        }
                                                                        else
                                                                        {
                                                                            file.NameText = oName;
                                                                            TipManager.Tips("重命名失败");
                                                                        }
                                                                            
                                                                    });
                                                            }
                                                            else
                                                            {
                                                                file.NameText = oName;
                                                            }
                                                        });
                }
                else
                {
                    // A name equal to the current one is a no-op: nothing is synced and no tip is
                    // shown.
                    if (file.NameText != reName)
                    {
                        file.NameText = reName;
                        new CoursewareSyncManager(this).SyncNameChange(file,
                            (success) =>
                            {
                                if (success)
                                {
                                    TipManager.Tips("重命名成功");
                                    WindowMessageHelper.SendToDalviTraPresentation(
                                            WindowMessageType.DalviTraRename,
                                            file.NameText, file.sid);
                                }
                                else
                                {
                                    file.NameText = oName;
                                    TipManager.Tips("重命名失败");
                                }
                            });
                    }
                }
                //重置重复counter
                reCount = 1;
            });
        }

        /// <summary>
        /// Reports (accepted, name) to the callback. For example, if "Unit" already exists, the
        /// dialog proposes "Unit (1)": Yes gives (true, "Unit (1)") and No gives (false, "Unit
        /// (1)"). A free name calls back with (true, reName) at once, without a dialog.
        /// </summary>
        public void ShowDialogReName(string reName, Action<bool,string> action)
        {
            List<ICoursewareFile> allList = GetAllFiles(Book);
            if (allList.Find(e => e.NameText == reName) != null)
            {
                //检测到本地有相同的课件存在，提示用户是否重命名
                string newRename = ReName(allList, reName);
                //显示界面
                SmallFilletDialogVM.Instance.Show("名为\"" + reName + "\"的课件已存在,是否重命名为\"" +
                                                  newRename +
                                                  "\"", "确定", "取消", (res) =>
                                                  {
                                                      if (res == ClickResult.Yes)
                                                      {
                                                          action.Invoke(true, newRename);
                                                      }
                                                      else
                                                      {
                                                          action.Invoke(false, newRename);
                                                      }
                                                  });
            }
            else
            {
                action.Invoke(true, reName);
            }
            //重置重复counter
            reCount = 1;
        }

        //创建智能课件
        public void CreateSmartPresentation(string Name, string bookId,CoursewareBookMenu MenuSelect,bool IfEmbed,Action<SmartPresentationDbModel> finishCallback)
        {
            // A local record with the chosen book and menu is written to the database before the
            // server add, so a failed add must delete that row again, as done below.
            SmartPresentationDbModel file = base.CreateDefaultFile(-1, true, Name) as SmartPresentationDbModel;
            file.book_id = bookId;
            file.menu_id = MenuSelect.id;
            dbCommand.UpdatePresentaionToDb(file);
            
            // In embedded mode this method shows no loading or error messages; either way a
            // failure passes null to the callback.
            if (!IfEmbed)
            {
                LoadingManager.Show("正在添加课件...", time: 15);
            }
            new CoursewareSyncManager(this).SyncAdd(file, (success, res) =>
            {
                if (!IfEmbed)
                {
                    LoadingManager.Hide();
                }
                if (success)
                {
                    //此种情况认为是服务器创建成功
                    finishCallback?.Invoke(file);
                }
                else
                {
                    //数据库数据删除
                    dbCommand.DeletePresentaionFromDb(file.sid);
                    if (!IfEmbed)
                    {
                        TipManager.Tips("课件创建失败，请重试...");
                    }
                    finishCallback?.Invoke(null);
                }
            });
        }
        #endregion

        private RelayCommand _editDoneClick;

        public RelayCommand EditDoneClick
        {
            get
            {
                return _editDoneClick ?? (_editDoneClick = new RelayCommand(() =>
                {
                    // Setting IsShowTools to false leaves tool mode, and its setter clears every
                    // selection.
                    IsShowTools = false;
                }));
            }
        }

        private void FixCommand(SmartPresentationDbModel file)
        {
            // Repair is handed entirely to CoursewareSyncHelper.ResetFile; no overlay or tip is
            // shown here.
            syncHelper.ResetFile(file);
        }

        /// <summary>
        /// Asks the player processes for the process id of this presentation. The first answer with
        /// content true supplies it, and that process is killed; if no answer says yes, the id
        /// stays 0 and nothing is killed.
        /// </summary>
        private void KillThis(ICoursewareFile file)
        {
            WindowAskHelper.AskToDalviTraPresentation(WindowAskType.PresentationProcessId, new StartArgument()
            {
                PresentationId = file.sid,
                PresentationType = file.CoursewareType
            }, (answers) =>
                {
                    int processId = 0;

                    foreach (var answer in answers)
                    {
                        if (answer.content)
                        {
                            processId = answer.process_id;
                            break;
                        }
                    }

                    if (processId != 0)
                    {
                        WindowKillHelper.Kill(processId);
                    }
                });
        }

        /// <summary>
        /// Opens a file in three chained steps: update it from the server, update its template,
        /// then start the player. The overlay is hidden only when the start callback fires.
        /// </summary>
        public void OpenCourseware(ICoursewareFile file)
        {
            LoadingManager.Show("正在打开AI课件，请等待...", time: 15);
            new CoursewareSyncManager(this).UpdateCourseware(file, obj =>
            {
                file.RefreshShow();
                CoursewareTemplateManager.UpdateTemplate(file, result =>
                {
                    PresentationStartManager.StartQjExe(file, CousewareOpenType.Auto, () =>
                    {
                        LoadingManager.Hide();
                    });
                });
            }, progress =>
            {
                // Progress arrives as a fraction; 0.42 becomes 42 through the int cast and is
                // shown as "...42%".
                LoadingManager.Show(
                    string.Format("正在打开AI课件，请等待...{0}%", (int)(progress * 100)), time: 15);

            });
        }

        /// <summary>
        /// Exports one file, letting the ExportPresentation overload without a path decide where.
        /// finish is called once ExportPresentation has returned, whether or not its result
        /// callback has run, and also when the file is not present locally.
        /// </summary>
        public void ExportCourseware(ICoursewareFile file, Action finish)
        {
            new CoursewareSyncManager(this).UpdateCourseware(file, obj =>
            {
                file.RefreshShow();
                if (!string.IsNullOrEmpty(file.unzip_path))
                {
                    DispatcherHelper.BeginInvoke(() =>
                    {
                        LoadingVM.Instance.Show("课件导出中...",true);
                    });
                    //导出
                    string fileName = PresentationSaveManager.ExportPresentation(file, (result, message) =>
                    {
                        if (result)
                        {
                            DispatcherHelper.BeginInvoke(() =>
                            {
                                LoadingVM.Instance.HideDelay("课件导出完成");
                            });
                        }
                        else
                        {
                            DispatcherHelper.BeginInvoke(() =>
                            {
                                LoadingVM.Instance.HideDelay("课件导出失败");
                            });
                        }
                    });

                    // When ExportPresentation returns an empty name, the overlay shown above is
                    // hidden here.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        DispatcherHelper.BeginInvoke(() =>
                        {
                            LoadingVM.Instance.Hide();
                        });
                    }
                }
                else
                {
                    TipManager.Tips("导出失败，本地不存在");
                }
                finish?.Invoke();
            });
        }

        /// <summary>
        /// Single-file delete: after confirmation the file is recycled on the server and removed
        /// from the book only on success; a failure shows a retry tip.
        /// </summary>
        public void DeleteCourseware(ICoursewareFile file)
        {
            //询问
            SmallFilletDialogManager.Show("确认删除选中的课件？", "确认", "取消", select =>
            {
                if (select != ClickResult.Yes)
                    return;

                //加载界面
                LoadingManager.Show("正在删除选中课件...", time: 15);
                new CoursewareSyncManager(this).SyncRecycle(file, success =>
                {
                    LoadingManager.Hide();
                    if (success)
                    {
                        Book.DeleteFile(file);
                    }
                    else
                    {
                        TipManager.Tips("删除失败，请重试");
                    }
                });
            });
        }

        /// <summary>
        /// Example: with five files and two selected, SelectedCount becomes 2, IsChecked true and
        /// IsSelectedAll false. An empty list gives 0, false and false, because of the non-zero
        /// check.
        /// </summary>
        private void CheckSelectedAll(List<ICoursewareFile> list)
        {
            SelectedCount = list.Count(t => t.IsSelect);
            IsChecked = SelectedCount > 0;
            // The backing field is written directly so the IsSelectedAll setter, which would
            // reselect every file, is not called.
            _isSelectedAll = SelectedCount != 0 && SelectedCount == list.Count;
            RaisePropertyChanged(() => IsSelectedAll);
        }

        /// <summary>
        /// 全选课件
        /// </summary>
        private void SelectedAll(bool isSelect = true)
        {
            // Applies the flag to every file from GetAllFiles, which walks all menu levels, and
            // then recomputes the counts from that same list.
            List<ICoursewareFile> list = GetAllFiles(Book);
            foreach (var item in list)
            {
                item.IsSelect = isSelect;
            }

            CheckSelectedAll(list);
        }

        /// <summary>
        /// 刷新全选
        /// </summary>
        private void RefreshSelectedAll()
        {
            // Recomputes the counts from the current flags without changing any of them.
            List<ICoursewareFile> list = GetAllFiles(Book);
            CheckSelectedAll(list);
        }

        public override void Show(bool ifRecord = true)
        {
            // Book must already be set before Show runs; the current value is refreshed as though
            // it were newly assigned.
            base.Show(ifRecord);

            RefreshData(Book);
        }

        /// <summary>
        /// Local data is loaded at once; the server update runs asynchronously and reloads again
        /// when it succeeds. Selection is cleared and tool mode left after the local load, before
        /// the server reply.
        /// </summary>
        public void RefreshData(SmartBookDbModel book)
        {
            Book = book;

            //先刷新本地
            RefreshDbCoursewareList();

            //后刷新服务器
            RefreshWebCoursewareList();

            SelectedAll(false);

            // If tool mode was on, this setter clears the selection a second time; the result is
            // the same.
            IsShowTools = false;
        }

        public override void Hide()
        {
            base.Hide();

            // The IsSelectedAll setter already deselects every file; the next call repeats that
            // and recomputes the counts.
            IsSelectedAll = false;
            SelectedAll(IsSelectedAll);
        }

        public void RefreshDbCoursewareList()
        {
            //本地数据
            var list = dbCommand.QueryPresentationByBookId(Book.id);
            //排序
            list.Sort((a, b) =>
            {
                // Sorts ascending by update_time: with a = 100 and b = 200 the comparer returns
                // -100, so a comes first.
                return a.update_time - b.update_time;
            });

            // The book is emptied before the query results are added, so files deleted from the
            // database disappear from the tree.
            Book.ClearFiles();

            Book.SetFiles(list);
        }

        public void RefreshWebCoursewareList()
        {
            // Menu depths are set on the current menus at once, so the tree can be drawn before
            // the server replies.
            if (Book?.menus != null && Book.menus.Count > 0)
            {
                SetCurrentNode(Book.menus, 0);
            }

            new CoursewareSyncManager(this).UpdateBookCatalog(Book, success =>
            {
                if (success)
                {
                    // After a successful catalog update, the book is read again from the database
                    // to take the new menus, and the files and depths are rebuilt from that. A
                    // failed update leaves everything as it was.
                    var smartBookDbModel = dbCommand.QueryBookById(_book.id, 0, true);
                    if (smartBookDbModel != null)
                    {
                        Book.menus = smartBookDbModel.menus;
                    }

                    RefreshDbCoursewareList();
                    SetCurrentNode(Book.menus, 0);
                }
            });
        }

        /// <summary>
        /// Same catalog refresh as the parameterless overload, but for any book object passed in,
        /// so it need not be the displayed Book. action is invoked only on success, after the files
        /// and depths are rebuilt.
        /// </summary>
        public void RefreshWebCoursewareList(SmartBookDbModel smartbook, Action<SmartBookDbModel> action = null)
        {
            if (smartbook?.menus != null && smartbook.menus.Count > 0)
            {
                SetCurrentNode(smartbook.menus, 0);
            }
            new CoursewareSyncManager(this).UpdateBookCatalog(smartbook, success =>
            {
                if (success)
                {
                    var smartBookDbModel = dbCommand.QueryBookById(smartbook.id, 0, true);
                    if (smartBookDbModel != null)
                    {
                        smartbook.menus = smartBookDbModel.menus;
                    }

                    //本地数据
                    var list = dbCommand.QueryPresentationByBookId(smartbook.id);
                    //排序
                    list.Sort((a, b) =>
                    {
                        // Same ascending update_time order as RefreshDbCoursewareList.
                        return a.update_time - b.update_time;
                    });
                    smartbook.ClearFiles();
                    smartbook.SetFiles(list);
                    SetCurrentNode(smartbook.menus, 0);
                    action?.Invoke(smartbook);
                }
            });
        }

        /// <summary>
        /// Writes each menu's depth into CurrentNode: top-level menus get 0, their children 1,
        /// their grandchildren 2, and so on down the tree.
        /// </summary>
        private void SetCurrentNode(ObservableCollection<CoursewareBookMenu> menus, int node)
        {
            foreach (var menu in menus)
            {
                menu.CurrentNode = node;
                if (menu.menus != null)
                {
                    SetCurrentNode(menu.menus, node + 1);
                }
            }
        }

        /// <summary>
        /// Adds the selected entries of files to list and then recurses into each child menu with
        /// that child's files. The menu's own files are examined only when they are passed in as
        /// files.
        /// </summary>
        private static void GetSelectedFile(List<ICoursewareFile> list, CoursewareBookMenu menu,
            ObservableCollection<ICoursewareFile> files = null)
        {
            if (files != null)
            {
                foreach (var item in files)
                {
                    if (item.IsSelect)
                    {
                        list.Add(item);
                    }
                }
            }

            if (menu.menus != null && menu.menus.Count > 0)
            {
                foreach (var coursewareBookMenu in menu.menus)
                {
                    GetSelectedFile(list, coursewareBookMenu, coursewareBookMenu.files);
                }
            }
        }

        /// <summary>
        /// Depth-first collection: a menu's files are added before those of its child menus, so the
        /// result follows the tree order.
        /// </summary>
        private static void GetAllFiles(List<ICoursewareFile> list, CoursewareBookMenu menu)
        {
            if (menu.files != null && menu.files.Count > 0)
            {
                list.AddRange(menu.files);
            }
            if (menu.menus != null && menu.menus.Count > 0)
            {
                foreach (var coursewareBookMenu in menu.menus)
                {
                    GetAllFiles(list, coursewareBookMenu);
                }
            }
        }

        /// <summary>
        /// Returns a new list on every call, which is empty when the book or its menus are missing.
        /// Callers may change it, as RenameCommand does when it removes an entry.
        /// </summary>
        private static List<ICoursewareFile> GetAllFiles(SmartBookDbModel book)
        {
            List<ICoursewareFile> list = new List<ICoursewareFile>();
            if (book?.menus == null || book.menus.Count == 0)
            {
                return list;
            }

            foreach (var menu in book.menus)
            {
                GetAllFiles(list, menu);
            }

            return list;
        }

        /// <summary>
        /// Imports a queue of paths one at a time. Each step removes the head, shows
        /// "(current/totalCount)", waits 500 ms, imports, and then calls itself with current + 1.
        /// An empty or null queue ends the chain with the "导入完成" message.
        /// </summary>
        private void AddOutCourseWare(List<string> files, int totalCount, int current, string menuId = null)
        {
            if (files == null || files.Count == 0)
            {
                LoadingManager.HideDelay("导入完成");
                return;
            }
            string filepath = files[0];
            files.RemoveAt(0);
            LoadingManager.Show($"正在导入课件，请稍后 ({current}/{totalCount})...", time: 15,
                close: () =>
                {
                    // Closing the overlay empties the queue, so no further file starts after the
                    // one in progress.
                    files.Clear();
                    LoadingManager.HideDelay("导入中止");
                });

            TimerHelper.Deley(500, (() =>
            {
                //此种方式导入，一定是确定了文件类型
                if (FileManager.GetFileType(filepath) == FileManager.LocalFileType.NewPresentation)
                {
                    // The menu id each import reports is passed to the next step. After the first
                    // file's menu is chosen in the dialog, the later files go to that menu without
                    // asking again.
                    AddOutsideQJ(filepath, (success, MenuId) =>
                    {
                        RefreshSelectedAll();
                        AddOutCourseWare(files, totalCount, current + 1, MenuId);
                    }, menuId);
                }
                else if (FileManager.GetFileType(filepath) == FileManager.LocalFileType.Ppt)
                {
                    AddOutsidePPT(filepath, (success, MenuId) =>
                    {
                        RefreshSelectedAll();
                        AddOutCourseWare(files, totalCount, current + 1, MenuId);
                    }, menuId);
                }
            }));
        }

        /// <summary>
        /// With a menu id, the file is created silently in that menu and named after the file, so
        /// "Lesson.pptx" becomes "Lesson". Without one, the create dialog opens with the path and
        /// the user picks the name and menu.
        /// </summary>
        private void CreateFileFromOutside(string menuId, string path, Action<SmartPresentationDbModel, string> finish)
        {
            if (!string.IsNullOrEmpty(menuId))
            {
                //读取课件名称
                string name = Path.GetFileNameWithoutExtension(path);
                //创建新的文件数据
                SmartPresentationDbModel file = base.CreateDefaultFile(-1, true, name) as SmartPresentationDbModel;
                file.book_id = Book.id;
                file.menu_id = menuId;
                dbCommand.UpdatePresentaionToDb(file);
                // As in CreateSmartPresentation, the database row written above is deleted again
                // when the server add fails, and null is reported with the menu id.
                new CoursewareSyncManager(this).SyncAdd(file, (success, res) =>
                {
                    if (success)
                    {
                        finish?.Invoke(file, menuId);
                    }
                    else
                    {
                        dbCommand.DeletePresentaionFromDb(file.sid);
                        finish?.Invoke(null, menuId);
                    }
                });
            }
            else
            {
                SmartCoursewareCreateVM.Instance.Show(Book.id, Book.menus.ToList(), (Name, MenuSelect, IfEmbed) =>
                {
                    ShowDialogReName(Name, (result, name) =>
                    {
                        if (result)
                        {
                            CreateSmartPresentation(name, Book.id, MenuSelect, IfEmbed, (model) =>
                            {
                                finish?.Invoke(model, model?.menu_id);
                            });
                        }
                        else
                        {
                            // A cancelled rename reports no file, so the import goes on.
                            finish?.Invoke(null, null);
                        }
                    });
                }, path);
            }
        }

        private void AddOutsideQJ(string path, Action<bool, string> finish, string menuId = null)
        {
            CreateFileFromOutside(menuId, path, (model, menu_id) =>
            {
                if (model != null)
                {
                    // The file appears in the tree before unzipping; if unzipping fails it is taken
                    // out again, recycled on the server, and the import reports a failure.
                    Book.SetFiles(new List<ICoursewareFile> { model });
                    //解压课件
                    if (OpenPresentationManager.Instance.UnzipQjFile(this, path,
                            model.unzip_path) != null)
                    {
                        // is_synchro is cleared and the record is saved before SyncChange uploads
                        // the new content. The import result is whatever SyncChange reports.
                        model.is_synchro = 0;
                        // Size is the unpacked folder length divided by 1000 and never below 1:
                        // 2500 bytes gives 2, and 400 bytes gives 0, which is raised to 1.
                        model.size = (int)(FileManager.GetDirectoryLength(model.unzip_path) / 1000);
                        if (model.size == 0)
                            model.size = 1;
                        model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp());
                        dbCommand.UpdatePresentaionToDb(model);
                        new CoursewareSyncManager(this).SyncChange(model, (success) =>
                        {
                            finish?.Invoke(success, menu_id);
                        });
                    }
                    else
                    {
                        Book.DeleteFile(model);
                        // The import reports false whether or not the server recycle succeeds.
                        new CoursewareSyncManager(this).SyncRecycle(model, recycled => finish?.Invoke(false, menu_id));
                    }
                }
                else
                {
                    finish?.Invoke(false, menu_id);
                }
            });
        }

        /// <summary>
        /// 外部PPT文件，添加课件
        /// </summary>
        /// <param name="pptPath"></param>
        private void AddOutsidePPT(string pptPath, Action<bool, string> finish, string menuId = null)
        {
            CreateFileFromOutside(menuId, pptPath, (model, menu_id) =>
            {
                if (model != null)
                {
                    // As with .qj imports, the file is listed before parsing, and a parse failure
                    // takes it out again and recycles it on the server.
                    Book.SetFiles(new List<ICoursewareFile> { model });
                    //解析PPT
                    PPTParseVM.Instance.ParsePPT(pptPath, model.unzip_path, (ifSuccess) =>
                    {
                        if (ifSuccess)
                        {
                            model.is_synchro = 0;
                            model.size = (int)(FileManager.GetDirectoryLength(model.unzip_path) / 1000);
                            if (model.size == 0)
                                model.size = 1;
                            model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp());
                            dbCommand.UpdatePresentaionToDb(model);
                            new CoursewareSyncManager(this).SyncChange(model, (success) =>
                            {
                                finish?.Invoke(success, menu_id);
                            });
                        }
                        else
                        {
                            Book.DeleteFile(model);
                            new CoursewareSyncManager(this).SyncRecycle(model, recycled => finish?.Invoke(false, menu_id));
                        }
                    });
                }
                else
                {
                    finish?.Invoke(false, menu_id);
                }
            });
        }

        /// <summary>
        /// 处理选中课件或者打开课件
        /// </summary>
        /// <param name="file"></param>
        private void FileClick(SmartPresentationDbModel file)
        {
            // In tool mode, the first click on a different file records it and toggles its
            // selection. Repeated clicks on the same file toggle again unless
            // ClickHelper.IsDoubleClick reports a double click, which opens the file.
            if (IsShowTools)
            {
                if (lastClickTimeId == file.sid)
                {
                    if (ClickHelper.IsDoubleClick(ref lastClickTime))
                    {
                        OpenCourseware(file);
                    }
                    else
                    {
                        file.IsSelect = !file.IsSelect;
                        RefreshSelectedAll();
                    }
                }
                else
                {
                    lastClickTimeId = file.sid;
                    lastClickTime = TimeHelper.GetTimeStamp(false);
                    file.IsSelect = !file.IsSelect;
                    RefreshSelectedAll();
                }
            }
            else
            {
                // Outside tool mode a single click does nothing and only a double click on the same
                // file opens it.
                if (lastClickTimeId != file.sid)
                    lastClickTime = 0;
                lastClickTimeId = file.sid;
                if (ClickHelper.IsDoubleClick(ref lastClickTime))
                {
                    OpenCourseware(file);
                }
            }
        }

        /// <summary>
        /// Suffix counter shared by the recursive ReName calls. RenameCommand and ShowDialogReName
        /// reset it to 1 after each check, so every duplicate check starts numbering at 1.
        /// </summary>
        private int reCount = 1;

        //重命名
        private string ReName(List<ICoursewareFile> list, string name)
        {
            // Trace with "Unit" and "Unit (1)" in the list: "Unit" is found and becomes "Unit
            // (1)"; that is found too and becomes "Unit (2)", which is free and is returned.
            // reCount ends at 3.
            var item = list.Find(e => e.NameText == name);
            if (item != null)
            {
                //存在，进行重命名
                if (item.NameText == name)
                {
                    string[] nameParts = name.Split(' ');
                    if (nameParts.Length != 0)
                    {
                        // The suffix replaces everything after the first space. That is how "Unit
                        // (1)" turns into "Unit (2)" instead of "Unit (1) (2)".
                        name = nameParts[0] + string.Format(" ({0})", reCount);
                    }

                    reCount++;

                    //递归调用
                    name = ReName(list, name);
                }
            }
            return name;
        }

    }
}
