/*
 * Drives the dialog for bringing an external PPT file into a book as a new presentation. Show
 * stores the book, file path and a copy of the book's menus; SelectedPPTCommand lets the user pick
 * another file. After checking the name and menu, OkCommand calls AddOutsidePPT with the chosen
 * menu id. AddOutsidePPT gets a new record from CreateFileFromOutside, which saves and syncs it
 * directly when a menu id is given and otherwise goes through the create and rename dialogs. It
 * then adds the record to the book and parses the PPT into the record's unzip folder. A successful
 * parse updates size and timestamp, then saves and syncs the change; a failed parse removes the
 * file and recycles it; either way the result reaches the caller's callback.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    public class SmartCoursewareImportPPTVM : SmartCoursewareBaseVM, IHomeAlert
    {
        protected static SmartCoursewareImportPPTVM instance;
        public static SmartCoursewareImportPPTVM Instance
        {
            get
            {
                return instance ?? (instance = new SmartCoursewareImportPPTVM());
            }
        }

        public IsShowChangedDelegate IsShowChangedEvent { get; set; }
        private PresentationDbCommand dbCommand
        {
            get
            {
                return new PresentationDbCommand(this);
            }
        }
        private SmartBookDbModel _book;
        /// <summary>
        /// Set by Show and by the file picker, and read by OkCommand as the file to parse; as a
        /// plain auto-property it raises no change notification.
        /// </summary>
        public string FilePath { get; set; }
        public SmartBookDbModel Book
        {
            get
            {
                return this._book;
            }
            set
            {
                Set(ref _book, value);
            }
        }
        private bool isShow = false;
        public bool IsShow
        {
            get
            {
                return isShow;
            }
            // IsShowChangedEvent fires on every assignment, even when the value is unchanged.
            set
            {
                Set(ref isShow, value);
                if (IsShowChangedEvent != null)
                {
                    IsShowChangedEvent();
                }
            }
        }
        private bool _isCheckedTogleButton;
        public bool IsCheckedTogleButton
        {
            get
            {
                return _isCheckedTogleButton;
            }
            // Always raises PropertyChanged, even when the value is the same.
            set
            {
                this._isCheckedTogleButton = value;
                RaisePropertyChanged("IsCheckedTogleButton");
            }
        }
        //名称
        private string selectedFilePPTName = "";
        public string SelectedFilePPTName
        {
            get
            {
                return selectedFilePPTName;
            }
            set
            {
                Set(ref selectedFilePPTName, value);
            }
        }
        //目录
        private List<CoursewareBookMenu> menuList = new List<CoursewareBookMenu>();
        public List<CoursewareBookMenu> MenuList
        {
            get
            {
                return menuList;
            }
            set
            {
                Set(ref menuList, value);
            }
        }

        private CoursewareBookMenu menuSelect;
        public CoursewareBookMenu MenuSelect
        {
            get
            {
                return menuSelect;
            }
            set
            {
                Set(ref menuSelect, value);
            }
        }

        private bool ifEmbed = false;
        public bool IfEmbed
        {
            get
            {
                return ifEmbed;
            }
            set
            {
                Set(ref ifEmbed, value);
            }
        }
        private RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return okCommand
                    ?? (okCommand = new RelayCommand(() =>
                    {
                        // Only the displayed file name is checked here; FilePath itself is passed
                        // on as it stands.
                        if (string.IsNullOrEmpty(SelectedFilePPTName))
                        {
                            TipManager.Tips("请输入PPT名称");
                            return;
                        }
                        if (MenuSelect == null || string.IsNullOrEmpty(MenuSelect.id))
                        {
                            TipManager.Tips("请选择目录");
                            return;
                        }
                        // A menu id is always passed, so CreateFileFromOutside saves and syncs the
                        // record directly. The dialog closes only on success, so after a failure
                        // it stays open for another try.
                        AddOutsidePPT(FilePath, (bool success, string menu_id) =>
                        {
                            if (success) {
                                TipManager.Tips("导入成功");
                                IsShow = false;
                            }
                        }, MenuSelect.id);
                    }));
            }
        }
        private RelayCommand cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return cancelCommand
                    ?? (cancelCommand = new RelayCommand(() =>
                    {
                        Hide();
                        if (IfEmbed)
                        {
                            LoadingManager.HideDelay("已取消导入");
                        }
                    }));
            }
        }
        private RelayCommand<object> previewMouseDownCommand;
        public RelayCommand<object> PreviewMouseDownCommand
        {
            get
            {
                return previewMouseDownCommand
                    ?? (previewMouseDownCommand = new RelayCommand<object>
                    (obj =>
                    {
                        // Direct cast; the parameter must be a CoursewareBookMenu or null.
                        MenuSelect = (CoursewareBookMenu)obj;
                    }
                    ));
            }
        }
        private RelayCommand isCheckedTogleButtonCommand;
        public RelayCommand IsCheckedTogleButtonCommand
        {
            get
            {
                return isCheckedTogleButtonCommand
                    ?? (isCheckedTogleButtonCommand = new RelayCommand(() =>
                    {
                        IsCheckedTogleButton = true;
                    }));
            }
        }
        private RelayCommand selectedPPTCommand;

        public RelayCommand SelectedPPTCommand
        {
            get
            {
                return selectedPPTCommand ?? (selectedPPTCommand = new RelayCommand(() => {
                    // Picking a file replaces both the path and the shown name. Cancelling closes
                    // the loading indicator with a message and keeps the previous path.
                    FileManager.ImportFileByType(FileManager.LocalFileType.Ppt, false, (string path) => {
                        FilePath = path;
                        SelectedFilePPTName = System.IO.Path.GetFileName(path);
                    }, () => { 
                        LoadingManager.HideDelay("取消导入");
                    });
                }));
            }
        }

        #region 方法
        public void Show(SmartBookDbModel book, string path )
        {
            FilePath = path;
            SelectedFilePPTName = System.IO.Path.GetFileName(path);
            Book = book;
            IsShow = true;
            // ToList gives the dialog its own list, so changes to it do not alter book.menus.
            MenuList = book.menus.ToList();
            // Selection is reset to a placeholder that OkCommand rejects until the user picks a
            // menu with an id.
            MenuSelect = new CoursewareBookMenu();
        }
        public override void Hide()
        {
            IsShow = false;
        }

        /// <summary>
        /// 外部存储系统中的PPT到课件
        /// </summary>
        private void AddOutsidePPT(string pptPath, System.Action<bool, string> finish, string menuId = null)
        {
            // Everything after the record exists runs inside this callback, so finish is called
            // only after creation, parsing and syncing have all reported back.
            CreateFileFromOutside(menuId, pptPath, (SmartPresentationDbModel model, string menu_id) =>
            {
                if (model != null)
                {
                    // The new file is attached to the book before parsing; if parsing fails it is
                    // taken out again and recycled on the server.
                    Book.SetFiles(new List<ICoursewareFile>() { model });

                    // The PPT is parsed into the new record's own unzip folder.
                    PPTParseVM.Instance.ParsePPT(pptPath, model.unzip_path, (bool ifSuccess) =>
                    {
                        if (ifSuccess)
                        {
                            model.is_synchro = 0;
                            // The folder length is divided by 1000 and truncated, so 2,345,678
                            // gives 2345. Anything under 1000 gives 0, which is raised to 1, so a
                            // parsed file never records size 0.
                            model.size = (int)(FileManager.GetDirectoryLength(model.unzip_path) / 1000);
                            if (model.size == 0) { model.size = 1; }
                            // Convert.ToInt32 throws an OverflowException if the timestamp does
                            // not fit in an int.
                            model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));
                            // Saved locally before SyncChange, and finish receives SyncChange's
                            // result, so a parsed file whose sync fails stays in the database and
                            // the book.
                            dbCommand.UpdatePresentaionToDb(model);
                            new CoursewareSyncManager(this).SyncChange(model, success =>
                            {
                                finish?.Invoke(success, menu_id);
                            });
                        }
                        else
                        {
                            Book.DeleteFile(model);
                            // finish always reports false here, whatever the recycle call returns.
                            new CoursewareSyncManager(this).SyncRecycle(model, recycled => finish?.Invoke(false, menu_id));
                        }
                    });
                }
                else {
                    // The model is null when the add sync failed, when the rename was cancelled or
                    // when CreateSmartPresentation passed none, so there is nothing to attach or
                    // undo.
                    finish?.Invoke(false, menu_id);
                }
            });
        }
        /// <summary>
        /// 创建课件，同步到服务器，课件基本信息同步服务器
        /// </summary>
        private void CreateFileFromOutside(string menuId, string path, System.Action<SmartPresentationDbModel, string> finish)
        {
            if (!string.IsNullOrEmpty(menuId))
            {
                // The record is named after the selected file without its extension, so
                // Lesson1.pptx gives Lesson1.
                string fileName = System.IO.Path.GetFileNameWithoutExtension(SelectedFilePPTName);
                SmartPresentationDbModel file = CreateDefaultFile(-1, true, fileName) as SmartPresentationDbModel;
                file.book_id = Book.id;
                file.menu_id = menuId;
                // Saved before SyncAdd; if the sync fails the record is deleted again by sid, so
                // no local-only record is left behind.
                dbCommand.UpdatePresentaionToDb(file);

                new CoursewareSyncManager(this).SyncAdd(file, (bool success, string res) => {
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
                // Without a menu id, the user picks a name and menu in the create dialog. path is
                // passed as embedFilePath, so an existing file opens that dialog in import mode
                // with its name prefilled. The chosen name then goes through the rename dialog
                // before the presentation is created.
                SmartCoursewareCreateVM.Instance.Show
                 (
                     Book.id,
                     Book.menus.ToList(),
                     (string Name, CoursewareBookMenu MenuSelect, bool IfEmbed) =>
                     {
                         SmartBookDetailVM.Instance.ShowDialogReName(Name, (bool result, string name) =>
                         {
                             // A cancelled rename reports no file, so the caller is not left waiting.
                             if (result)
                             {
                                 SmartBookDetailVM.Instance.CreateSmartPresentation(name, Book.id, MenuSelect, IfEmbed, ( model ) =>
                                 {
                                     // The menu id passed on comes from the created model, or is
                                     // null when no model is returned.
                                     finish?.Invoke(model, model?.menu_id);
                                 });
                             }
                             else
                             {
                                 finish?.Invoke(null, null);
                             }
                         });
                     },
                     path
                 );
            }
        }
        #endregion
    }
}
