/*
 * Code-behind that only loads the XAML; all state and commands live in the view model.
 */
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 确认弹窗，绑定 SmallFilletDialogVM.Instance
    /// </summary>
    public partial class SmallFilletDialogView : UserControl
    {
        public SmallFilletDialogView()
        {
            InitializeComponent();
        }
    }
}
