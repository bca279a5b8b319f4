/*
 * Code-behind for the courseware move view. It binds to SmartCoursewareMoveVM.Instance and
 * unchecks Comboxbutton when an item root receives a mouse press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// SmartCoursewareMoveView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartCoursewareMoveView : UserControl
    {
        public SmartCoursewareMoveView()
        {
            InitializeComponent();
            this.DataContext = SmartCoursewareMoveVM.Instance;
        }

        private void ItemRoot_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing an item root resets the toggle whether it was checked or not.
            Comboxbutton.IsChecked = false;
        }
    }
}
