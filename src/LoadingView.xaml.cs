/*
 * Code-behind for the loading overlay view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 加载界面，绑定 LoadingVM.Instance
    /// </summary>
    public partial class LoadingView : UserControl
    {
        public LoadingView()
        {
            InitializeComponent();
        }
    }
}
