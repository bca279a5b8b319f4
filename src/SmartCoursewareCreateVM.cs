/*
 * Holds the state of a dialog that collects a name and a target menu, either for a new
 * presentation or for one imported from an existing file. Show resets the menu selection, stores
 * the book id and completion callback, and picks create or import mode depending on whether
 * embedFilePath names an existing file. In import mode it also prefills the name from that file.
 * OkCommand runs CreateCourseware, which checks the name and menu, hides the dialog and hands the
 * name, chosen menu and import flag to the callback; nothing is saved here. CancelCommand only
 * hides the dialog, and in import mode also closes the loading indicator with a cancelled message.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace DalviTra
{
    public class SmartCoursewareCreateVM : SmartCoursewareBaseVM, IHomeAlert
    {
        protected static SmartCoursewareCreateVM instance;
        public static SmartCoursewareCreateVM Instance
        {
            get
            {
                // Created lazily and shared, so Show overwrites the callback and fields left by
                // any earlier caller.
                return instance ?? (instance = new SmartCoursewareCreateVM());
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
        private string bookId;
        private System.Action<string, CoursewareBookMenu, bool> finishCallback;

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
            // Unlike the other properties, this setter always raises PropertyChanged, even for an
            // unchanged value.
            set
            {
                this._isCheckedTogleButton = value;
                RaisePropertyChanged("IsCheckedTogleButton");
            }
        }
        //名称
        private string name = "";
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                Set(ref name, value);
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
        private string title = "新建AI课件";
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                Set(ref title, value);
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
                        CreateCourseware();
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
                        // The loading indicator is closed only in import mode, where a caller is
                        // presumably waiting on it; creating from scratch needs no cleanup.
                        if (IfEmbed) {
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
                        // The parameter is cast directly, so anything other than a
                        // CoursewareBookMenu or null throws.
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
                        // Only ever sets true; nothing in this class sets the flag back to false.
                        IsCheckedTogleButton = true;
                    }));
            }
        }
        #region 方法
        public void Show(string bookId, List<CoursewareBookMenu> menus, System.Action<string, CoursewareBookMenu, bool> finish, string embedFilePath= "")
        {
            this.bookId = bookId;
            MenuList = menus;
            // Reset on every Show, so a previous selection never carries over; CreateCourseware
            // rejects this placeholder unless it has an id.
            MenuSelect = new CoursewareBookMenu();
            finishCallback = finish;
            IsShow = true;

            //从外部ppt导入时
            if (!string.IsNullOrEmpty(embedFilePath) && FileManager.IsFileExist(embedFilePath))
            {
                IfEmbed = true;
                Name = System.IO.Path.GetFileNameWithoutExtension(embedFilePath);
                Title = "导入课件";
            }
            else
            {
                IfEmbed = false;
                Name = "";
                Title = "新建AI课件";
            }
        }
        public override void Hide()
        {
            IsShow = false;
        }

        public void CreateCourseware()
        {
            // The name is checked before the menu, so with both missing only the name tip shows.
            if (string.IsNullOrEmpty(Name))
            {
                TipManager.Tips("请填写课件名称");
                return;
            }
            if (MenuSelect == null || string.IsNullOrEmpty(MenuSelect.id))
            {
                TipManager.Tips("请选择目录");
                return;
            }
            // Hidden before the callback runs. The callback is invoked without a null check, so
            // Show must have supplied one.
            Hide();
            finishCallback(Name, MenuSelect, IfEmbed);
        }
        #endregion
    }
}
