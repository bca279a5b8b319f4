/*
 * Backs a dialog that edits a presentation's name and returns the new name to the caller. Show
 * prefills Name from the model's NameText and stores the callback. OkCommand runs
 * RenameCourseware, which rejects an empty name, passes the name to the callback and then hides
 * the dialog. No renaming or saving happens here; the callback decides what to do with the name,
 * and cancelling just hides the dialog without calling it.
 */
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    public class SmartCoursewareReNameVM : SmartCoursewareBaseVM, IHomeAlert
    {
        protected static SmartCoursewareReNameVM instance;
        public static SmartCoursewareReNameVM Instance
        {
            get
            {
                return instance ?? (instance = new SmartCoursewareReNameVM());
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

        private SmartPresentationDbModel editFile = null;
        private System.Action<string> finishCallback;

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

        private RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return okCommand
                    ?? (okCommand = new RelayCommand(() =>
                    {
                        RenameCourseware();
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
                    }));
            }
        }

        #region 方法
        public void Show(SmartPresentationDbModel model, System.Action<string> finish, bool isAllowEditors = true)
        {
            editFile = model;
            // NameText is read immediately, so model must not be null.
            Name = editFile.NameText;
            finishCallback = finish;
            IsShow = true;
        }
        public override void Hide()
        {
            IsShow = false;
        }
        public void RenameCourseware()
        {
            // Only an empty or null name is rejected; a name made only of spaces passes.
            if (string.IsNullOrEmpty(Name))
            {
                TipManager.Tips("名称不能为空");
                return;
            }
            // The callback runs before Hide, while IsShow is still true; with no callback the
            // dialog simply hides.
            if (finishCallback != null)
            {
                finishCallback(Name);
            }
            Hide();
        }
        #endregion
    }
}
