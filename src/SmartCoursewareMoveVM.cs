/*
 * Backs the dialog for moving selected presentations to another menu of the same book. Show stores
 * the book id, current menu id, files and completion callback, and preselects the current menu.
 * OkCommand runs MoveCourseware, which rejects an empty choice or the current menu, hides the
 * dialog, shows a loading indicator and moves all files in a single SyncMove call. Its callback
 * hides the indicator, shows the result and, only on success, passes the original list back to the
 * caller.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    public class SmartCoursewareMoveVM : SmartCoursewareBaseVM, IHomeAlert
    {
        protected static SmartCoursewareMoveVM instance;
        public static SmartCoursewareMoveVM Instance
        {
            get
            {
                // One shared instance; Show overwrites the files and callback of any earlier use.
                return instance ?? (instance = new SmartCoursewareMoveVM());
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


                    }));
            }
        }

        private RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(MoveCourseware));
            }
        }
        #region 方法
        /// <summary>
        /// The first menu whose id equals menu_id is preselected. Pressing OK without choosing
        /// another menu therefore hits the same-menu check in MoveCourseware.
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
        private void MoveCourseware()
        {
            if (MenuSelect == null || string.IsNullOrEmpty(MenuSelect.id))
            {
                TipManager.Tips("请选择要移动到的目录");
                return;
            }
            // Moving into the menu the files came from is refused; _menuId is the menu_id given to
            // Show.
            if (MenuSelect.id == _menuId)
            {
                TipManager.Tips("无法移动到当前目录");
                return;
            }

            List<ICoursewareFile> files = editFile.Cast<ICoursewareFile>().ToList();  

            Hide();
            LoadingManager.Show("正在移动智能课件，请等待...");
            // All files move in one call with one result, unlike copying, which syncs each file
            // separately. On failure finishCallback is not called, so the caller keeps its current
            // view.
            new CoursewareSyncManager(this).SyncMove(files, _bookId, MenuSelect.id, (bool success) => {
                LoadingManager.Hide();
                if (success) {
                    TipManager.Tips("移动成功");
                    finishCallback?.Invoke(editFile);
                }
                else
                {
                    TipManager.Tips("移动失败");
                }
            });
        }
        #endregion
    }
}
