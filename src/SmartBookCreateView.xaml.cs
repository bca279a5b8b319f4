/*
 * Code-behind for the create-book dialog. It binds to the SmartBookCreateVM singleton and keeps a
 * character-count label in step with the content text box, once on load and again on every text
 * change.
 */
using System.Windows;
using System.Windows.Controls;
using ColorConvert = System.Windows.Media.ColorConverter;

namespace DalviTra
{
    /// <summary>
    /// 创建备课书弹窗界面
    /// </summary>
    public partial class SmartBookCreateView : UserControl
    {
        public SmartBookCreateView()
        {
            InitializeComponent();
            // Every instance of this view binds to the same singleton view model.
            this.DataContext = SmartBookCreateVM.Instance;
            this.Loaded += SmartBookCreateView_Loaded;
        }

        /// <summary>
        /// 初始化加载，字数统计
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SmartBookCreateView_Loaded(object sender, RoutedEventArgs e)
        {
            // Counts UTF-16 characters, so a 5-character text shows 5.
            if (txtLength != null)
                txtLength.Text = textContent.Text.Length.ToString();
        }

        /// <summary>
        /// 文本框聚焦时光标移到文字末尾
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
        }

        private void TextContent_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while InitializeComponent is still assigning fields, so
            // txtLength may still be null then.
            if (txtLength != null)
                txtLength.Text = textContent.Text.Length.ToString();
        }
    }
}
