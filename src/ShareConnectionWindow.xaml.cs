/*
 * Code-behind that only loads the XAML; ShareConnectionWindowVM.ShowWindow creates and shows each
 * instance.
 */
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 分享链接窗口，DataContext 为 ShareConnectionWindowVM
    /// </summary>
    public partial class ShareConnectionWindow : Window
    {
        public ShareConnectionWindow()
        {
            InitializeComponent();
        }
    }
}
