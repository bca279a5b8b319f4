/*
 * Code-behind for the PPT import view. It binds to SmartCoursewareImportPPTVM.Instance and
 * unchecks Comboxbutton whenever an item root is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// SmartCoursewareImportPPTView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartCoursewareImportPPTView : UserControl
    {
        public SmartCoursewareImportPPTView()
        {
            InitializeComponent();
            this.DataContext = SmartCoursewareImportPPTVM.Instance;
        }

        private void ItemRoot_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This has the same effect as in the copy, create and move views.
            Comboxbutton.IsChecked = false;
        }
    }
}
