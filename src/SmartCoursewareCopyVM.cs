/*
 * Shows a dialog for choosing a target menu in a book and copies a list of presentations into that
 * menu as new presentations. Show stores the book, source menu, files and completion callback, and
 * preselects the menu whose id matches the source menu. OkCommand runs CopyCourseware, which hides
 * the dialog, shows a loading indicator and calls the static CopyAsNewPresentation once per file.
 * Each copy creates a database record, copies the unzipped folder and syncs the new record, then
 * reports back through a callback. CopyCourseware counts those callbacks and, when the count
 * reaches the file total, hides the indicator, shows the success count and hands the original list
 * to the stored callback.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    public class SmartCoursewareCopyVM : SmartCoursewareBaseVM, IHomeAlert
    {
        /// <summary>
        /// Created lazily by Instance, so every caller shares this one object and the state that
        /// Show stores for the OK click.
        /// </summary>
        protected static SmartCoursewareCopyVM instance;
        public static SmartCoursewareCopyVM Instance
        {
            get
            {
                return instance ?? (instance = new SmartCoursewareCopyVM());
            }
        }


        public IsShowChangedDelegate IsShowChangedEvent { get; set; }
        /// <summary>
        /// Builds a new PresentationDbCommand bound to this view model on every read; nothing is
        /// cached.
        /// </summary>
        private PresentationDbCommand dbCommand
        {
            get
            {
                return new PresentationDbCommand(this);
            }
        }

        private string _menuId;
        private string _bookId;
        private List<SmartPresentationDbModel> editFile;
        private System.Action<List<SmartPresentationDbModel>> finishCallback;

        private bool isShow = false;
        public bool IsShow
        {
            get
            {
                return isShow;
            }
            // IsShowChangedEvent fires on every assignment, even when Set finds the value
            // unchanged.
            set
            {
                Set(ref isShow, value);
                if (IsShowChangedEvent != null)
                {
                    IsShowChangedEvent();
                }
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
        private RelayCommand<object> previewMouseDownCommand;
        public RelayCommand<object> PreviewMouseDownCommand
        {
            get
            {
                return previewMouseDownCommand
                    ?? (previewMouseDownCommand = new RelayCommand<object>
                    (obj =>
                    {
                        // The command parameter is cast directly, so it must be a
                        // CoursewareBookMenu or null; any other type throws.
                        MenuSelect = (CoursewareBookMenu)obj;
                    }
                    ));
            }
        }



        private RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(CopyCourseware));
            }
        }
        #region 方法
        /// <summary>
        /// If no menu has an id equal to menu_id, MenuSelect stays the freshly created
        /// CoursewareBookMenu, and CopyCourseware checks that object's id before copying; otherwise
        /// the first match wins because of the break.
        /// </summary>
        public void Show(string book_id, string menu_id, List<SmartPresentationDbModel> list, List<CoursewareBookMenu> menus, System.Action<List<SmartPresentationDbModel>> finish, bool isAllowEditors = true)
        {
            _menuId = menu_id;
            _bookId = book_id;
            editFile = list;
            MenuList = menus;
            MenuSelect = new CoursewareBookMenu();
            finishCallback = finish;
            foreach (CoursewareBookMenu menu in menus)
            {
                if (menu_id == menu.id)
                {
                    MenuSelect = menu;
                    break;
                }
            }
            IsShow = true;
        }
        public override void Hide()
        {
            IsShow = false;
        }
        /// <summary>
        /// 复制单个课件为新课件，选择目录与原课件无关
        /// </summary>
        public static void CopyAsNewPresentation(string bookId, string menuId, SmartCoursewareBaseVM vm, ICoursewareFile model, System.Action<bool, ICoursewareFile, string> finish)
        {
            // The target book and menu come from the parameters, so the copy can land in a
            // different menu from the source.
            PresentationDbCommand cmd = new PresentationDbCommand(vm); 

            var newModel = vm.CreateDefaultFileWithBook(bookId, menuId, model.name, true);
            // The name given by CreateDefaultFileWithBook is replaced by whatever
            // GetUnusedFileNameByGroupId returns for the source's group_id and name.
            newModel.name = PresentationDbNameCheckCommand.GetUnusedFileNameByGroupId(vm, model.group_id, model.name);
            newModel.size = model.size;
            newModel.app_version = model.app_version;
            newModel.IsSelect = false;

            // Saved before any files are copied, so the catch block can delete this record by sid
            // if copying throws.
            cmd.UpdatePresentaionToDb(newModel);

            try
            {
                if (!string.IsNullOrEmpty(model.unzip_path))
                {
                    FileManager.CopyDirectoryTo(model.unzip_path, newModel.unzip_path);
                }

                // Synchronised sources with a non-empty resource list go through CoursewareAddSync
                // with that list and the MD5 of its fastJSON text attached. Both fields are
                // cleared again in the callback, so the local model does not keep them after
                // submission.
                if (model.is_synchro == 1 && model.resource != null && model.resource.Count > 0)
                {
                    newModel.resource = model.resource;
                    newModel.resource_md5 = DataHelper.Md5(fastJSON.JSON.ToJSON(newModel.resource));

                    new CoursewareAddSync(vm).SubmitAdd(newModel, (bool res, string msg) => {
                        newModel.resource = null;
                        newModel.resource_md5 = null;
                        finish?.Invoke(res, newModel, msg);
                    });
                }
                else
                {
                    // Every other source is added through the ordinary SyncAdd, with no resource
                    // data attached.
                    new CoursewareSyncManager(vm).SyncAdd(newModel, (bool res, string msg) => {
                        finish?.Invoke(res, newModel, msg);
                    });   
                }
               
            }
            catch (System.Exception ex)
            {
                // Only exceptions thrown synchronously inside the try reach here. The saved record
                // is removed, and finish reports failure with the exception message.
                LogHelper.Log("复制课件失败:" + ex);

                cmd.DeletePresentaionFromDb(newModel.sid);
                finish?.Invoke(false, newModel, ex.Message);
            }
        }

        private void CopyCourseware()
        {
            if (MenuSelect == null || string.IsNullOrEmpty(MenuSelect.id))
            {
                TipManager.Tips("请选择要复制到的目录");
                return;
            }
            // Snapshot of editFile; total, success and finish are captured by every callback
            // started below.
            List<ICoursewareFile> files = editFile.Cast<ICoursewareFile>().ToList();
            int total = files.Count;
            int success = 0;
            int finish = 0;

            // Hidden before any copy starts; the loading indicator stays until the last callback
            // arrives.
            Hide();
            LoadingManager.Show("复制中，请稍后...");

            foreach (ICoursewareFile file in files)
            { 
                // All files go to the same target menu. The loop starts each copy without waiting
                // for earlier callbacks.
                CopyAsNewPresentation(_bookId, menuSelect.id, this, file, (bool res, ICoursewareFile newFile, string msg) => { 
                    finish++;
                    if (res)
                    {
                        success++;
                    }
                    // With 3 files where one fails, finish reaches 3 and success 2, so the tip
                    // shows 2/3 whatever order the callbacks come in.
                    if (finish >= total)
                    {
                        LoadingManager.Hide();
                        TipManager.Tips(string.Format("复制成功,{0}/{1}", success, finish));
                        // The callback receives the original selection, not the new copies.
                        finishCallback?.Invoke(editFile);
                    }
                });
            }
        }
        #endregion
    }
}
