using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 轻提示，绑定 TipManager 的静态属性
    /// </summary>
    public partial class TipView : UserControl
    {
        public TipView()
        {
            InitializeComponent();
        }
    }
}
