/*
 * Root view of the tab. Every instance binds to the shared container view model singleton, so
 * several views share one state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DalviTra
{
    /// <summary>
    /// 备课view
    /// </summary>
    public partial class SmartCoursewareContainerView : UserControl 
    {
        public SmartCoursewareContainerView()
        {
            InitializeComponent();
            this.DataContext = SmartCoursewareContainerVM.Instance;
        }
    }
}
