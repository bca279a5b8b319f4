/*
 * Code-behind for the rename view. It only loads its XAML and sets
 * SmartCoursewareReNameVM.Instance as the DataContext, leaving all behaviour to bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// SmartCoursewareReNameView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartCoursewareReNameView : UserControl
    {
        public SmartCoursewareReNameView()
        {
            InitializeComponent();
            this.DataContext = SmartCoursewareReNameVM.Instance;
        }
    }
}
