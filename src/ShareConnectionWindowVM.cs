/*
 * A single lazily created view model backs every share window: ShowWindow sets Name and Url, then
 * opens a new non-modal window bound to this same instance, owned by the main window when one
 * exists. Because all windows share it, a second ShowWindow also changes the text shown in any
 * window still open.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    /// <summary>
    /// 分享链接窗口：显示课件名称和分享链接，可复制链接
    /// </summary>
    public class ShareConnectionWindowVM : ViewModelBase
    {
        protected static ShareConnectionWindowVM instance;

        public static ShareConnectionWindowVM Instance
        {
            get { return instance ?? (instance = new ShareConnectionWindowVM()); }
        }

        private string name;
        private string url;

        /// <summary>
        /// 课件名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        /// <summary>
        /// 分享链接
        /// </summary>
        public string Url
        {
            get { return url; }
            set { Set(ref url, value); }
        }

        private RelayCommand copyCommand;

        /// <summary>
        /// 复制链接到剪贴板
        /// </summary>
        public RelayCommand CopyCommand
        {
            get { return copyCommand ?? (copyCommand = new RelayCommand(CopyUrl)); }
        }

        private void CopyUrl()
        {
            // A null Url is copied as empty text, since Clipboard.SetText rejects null.
            System.Windows.Clipboard.SetText(Url ?? "");
            TipManager.Tips("复制成功");
        }

        public void ShowWindow(ShareUrlType type, string sid, string title, string url, string name)
        {
            Name = name;
            Url = url;

            System.Windows.Window owner = System.Windows.Application.Current?.MainWindow;
            ShareConnectionWindow window = new ShareConnectionWindow { DataContext = this };
            // An empty or null title leaves the window's own title unchanged.
            if (!string.IsNullOrEmpty(title))
                window.Title = title;
            if (owner != null)
                window.Owner = owner;
            window.Show();
        }
    }
}
