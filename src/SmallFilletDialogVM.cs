/*
 * One shared view model drives a single dialog through bindings: Show fills the texts, stores one
 * callback and sets IsShow, and the OK or Cancel command hides the dialog and reports the choice.
 * Only one callback is held, so a second Show before a click replaces the first callback, which
 * then never runs.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    /// <summary>
    /// 确认弹窗：标题、内容和两个按钮，点击后以 ClickResult 回调
    /// </summary>
    public class SmallFilletDialogVM : ViewModelBase
    {
        protected static SmallFilletDialogVM instance;

        public static SmallFilletDialogVM Instance
        {
            get { return instance ?? (instance = new SmallFilletDialogVM()); }
        }

        private string title;
        private string content;
        private string okText;
        private string cancelText;
        private bool isShow;
        private Action<ClickResult> callback;

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public string Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }

        public string OkText
        {
            get { return okText; }
            set { Set(ref okText, value); }
        }

        public string CancelText
        {
            get { return cancelText; }
            set { Set(ref cancelText, value); }
        }

        public bool IsShow
        {
            get { return isShow; }
            set { Set(ref isShow, value); }
        }

        private RelayCommand okCommand;

        public RelayCommand OkCommand
        {
            get { return okCommand ?? (okCommand = new RelayCommand(() => Close(ClickResult.OK))); }
        }

        private RelayCommand cancelCommand;

        public RelayCommand CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(() => Close(ClickResult.Cancel))); }
        }

        /// <summary>
        /// 问题作为标题显示
        /// </summary>
        public void Show(string content, string ok, string cancel, Action<ClickResult> callback)
        {
            Show(content, "", ok, cancel, callback);
        }

        public void Show(string title, string content, string ok, string cancel, Action<ClickResult> callback)
        {
            Title = title;
            Content = content;
            OkText = ok;
            CancelText = cancel;
            // The texts are set before IsShow turns true, so the dialog opens with the new texts.
            this.callback = callback;
            IsShow = true;
        }

        private void Close(ClickResult result)
        {
            // The callback is taken and cleared before hiding and invoking, so a second click runs
            // nothing, and a callback that calls Show again keeps the new dialog and its new
            // callback.
            var action = callback;
            callback = null;
            IsShow = false;
            action?.Invoke(result);
        }
    }
}
