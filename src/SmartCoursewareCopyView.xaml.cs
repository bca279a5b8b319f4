/*
 * Code-behind for the courseware copy view. It sets no DataContext itself, so it uses whatever it
 * inherits or is given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// SmartCoursewareCopyView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartCoursewareCopyView : UserControl
    {
        public SmartCoursewareCopyView()
        {
            InitializeComponent();
        }

        private void ItemRoot_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press on an item root, with any button, sets Comboxbutton back to
            // unchecked.
            Comboxbutton.IsChecked = false;
        }
    }
}
