/*
 * Code-behind for the courseware creation view. It binds to SmartCoursewareCreateVM.Instance and
 * clears Comboxbutton's checked state when an item is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// SmartCoursewareCreateView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartCoursewareCreateView : UserControl
    {
        public SmartCoursewareCreateView()
        {
            InitializeComponent();
            this.DataContext = SmartCoursewareCreateVM.Instance;
        }

        private void ItemRoot_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This runs on any mouse button press on an item root, not only a left click.
            Comboxbutton.IsChecked = false;
        }
    }
}
