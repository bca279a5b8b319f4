/*
 * Code-behind for the restore view. It only loads its XAML and takes
 * SmartCoursewareRestoreVM.Instance as its DataContext, with no event handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// SmartCoursewareRestoreView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartCoursewareRestoreView : UserControl
    {
        public SmartCoursewareRestoreView()
        {
            InitializeComponent();
            this.DataContext = SmartCoursewareRestoreVM.Instance;
        }
    }
}
