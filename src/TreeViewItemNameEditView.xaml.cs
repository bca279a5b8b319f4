/*
 * Shows a tree node's name in a text box that can be switched into editing, and reports renamed
 * nodes. Dependency properties set from outside are copied by their change callbacks into plain
 * notifying properties: NodeSource to NodeName, EnableNameEdit to IfCanEdit, CurrentNodeType to
 * CurrentNodeLevel, and AllowEditors to IfCanClickButton. An edit starts when the edit button
 * enables TxtName, which hides the button and focuses the box. Pressing Enter or leaving the box
 * puts back an empty name and disables the box again, and Enter also sends the ModifyBook message
 * with Source.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace DalviTra
{
    public partial class TreeViewItemNameEditView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners about the plain properties below; the dependency properties raise
        /// their own change notifications.
        /// </summary>
        public void RaisePropertyChanged(string pname)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(pname));
            }
        }

        #region Attach

        /// <summary>
        /// 受到影响的课本
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
                "Source",
                typeof(CoursewareBookMenu),
                typeof(TreeViewItemNameEditView),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The menu this node belongs to. It is only read in Name_OnKeyDown, which sends it with
        /// the ModifyBook message.
        /// </summary>
        public CoursewareBookMenu Source
        {
            get { return (CoursewareBookMenu) GetValue(SourceProperty); }

            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// 节点名称
        /// </summary>
        public static readonly DependencyProperty NodeSourceProperty =
            DependencyProperty.Register(
                "NodeSource",
                typeof(string),
                typeof(TreeViewItemNameEditView),
                new FrameworkPropertyMetadata(null, OnSourceDataChanged));

        public string NodeSource
        {
            get { return (string) GetValue(NodeSourceProperty); }

            set { SetValue(NodeSourceProperty, value); }
        }

        /// <summary>
        /// Copies each new non-null name into NodeName. NodeName writes the same value back to
        /// NodeSource, and this does not loop because WPF calls this callback only when the value
        /// actually changes.
        /// </summary>
        private static void
            OnSourceDataChanged(
                DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItemNameEditView view = d as TreeViewItemNameEditView;
            if (e.NewValue != null)
            {
                view.NodeName = (string) e.NewValue;
            }
        }

        /// <summary>
        /// 是否可以编辑名称
        /// </summary>
        public static readonly DependencyProperty EnableNameEditProperty =
            DependencyProperty.Register(
                "EnableNameEdit",
                typeof(bool),
                typeof(TreeViewItemNameEditView),
                new FrameworkPropertyMetadata(false, OnEnableNameEditPropertyChanged));

        public bool EnableNameEdit
        {
            get { return (bool) GetValue(EnableNameEditProperty); }

            set { SetValue(EnableNameEditProperty, value); }
        }

        /// <summary>
        /// Only true has a visible effect in IfCanEdit; false just stores the flag and does not
        /// show the edit button again.
        /// </summary>
        private static void
            OnEnableNameEditPropertyChanged(
                DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItemNameEditView view = d as TreeViewItemNameEditView;
            if (e.NewValue != null)
            {
                view.IfCanEdit = (bool) e.NewValue;
            }
        }

        /// <summary>
        /// 课本是否有改变
        /// </summary>
        public static readonly DependencyProperty IsUpdataTypeProperty =
            DependencyProperty.Register(
                "IsUpdataType",
                typeof(int),
                typeof(TreeViewItemNameEditView),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Change marker for the node. NodeName sets it to 2 when the name differs from the first
        /// recorded one, but never overwrites a value of 1.
        /// </summary>
        public int IsUpdataType
        {
            get { return (int) GetValue(IsUpdataTypeProperty); }

            set { SetValue(IsUpdataTypeProperty, value); }
        }

        /// <summary>
        /// 当前节点层级
        /// </summary>
        public static readonly DependencyProperty CurrentNodeTypeProperty =
            DependencyProperty.Register(
                "CurrentNodeType",
                typeof(int),
                typeof(TreeViewItemNameEditView),
                new FrameworkPropertyMetadata(10, OnCurrentNodeChanged));

        public int CurrentNodeType
        {
            get { return (int) GetValue(CurrentNodeTypeProperty); }

            set { SetValue(CurrentNodeTypeProperty, value); }
        }

        /// <summary>
        /// Runs only when the value changes. While CurrentNodeType stays at its default of 10,
        /// CurrentNodeLevel and ButtonWidth keep their field defaults of 0.
        /// </summary>
        private static void
            OnCurrentNodeChanged(
                DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItemNameEditView view = d as TreeViewItemNameEditView;
            if (e.NewValue != null)
            {
                view.CurrentNodeLevel = (int) e.NewValue;
            }
        }

        /// <summary>
        /// 是否可以显示和选择编辑
        /// </summary>
        public static readonly DependencyProperty AllowEditorsProperty =
            DependencyProperty.Register(
                "AllowEditors",
                typeof(bool),
                typeof(TreeViewItemNameEditView),
                new FrameworkPropertyMetadata(false, OnAllowEditorsChanged));

        public bool AllowEditors
        {
            get { return (bool) GetValue(AllowEditorsProperty); }

            set { SetValue(AllowEditorsProperty, value); }
        }

        private static void
            OnAllowEditorsChanged(
                DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItemNameEditView view = d as TreeViewItemNameEditView;
            if (e.NewValue != null)
            {
                view.IfCanClickButton = (bool) e.NewValue;
            }
        }

        #endregion Attach

        public Visibility IsShow
        {
            get
            {
                return isShow;
            }
            set
            {
                isShow = value;
                RaisePropertyChanged("IsShow");
            }
        }

        public string NodeName
        {
            get { return _nodeName; }
            set
            {
                // The first non-empty name becomes the reference for detecting a rename; while the
                // reference is empty, each new value replaces it. For example, loading "Unit 1"
                // records it, and setting "Unit 2" later sets IsUpdataType to 2 unless it was
                // already 1.
                _nodeName = value;
                if (string.IsNullOrEmpty(_oldNodeName))
                {
                    _oldNodeName = value;
                }
                //名称是否不相等
                if (_oldNodeName != value && !string.IsNullOrEmpty(_oldNodeName) && IsUpdataType != 1)
                {
                    IsUpdataType = 2;
                }
                // Keeps NodeSource equal to NodeName, so anything bound to NodeSource sees names
                // set here.
                NodeSource = value;
                RaisePropertyChanged("NodeName");
            }
        }

        public int CurrentNodeLevel
        {
            get { return _currentNodeLevel; }
            set
            {
                _currentNodeLevel = value;
                // Each level takes 12 units off the width, so level 3 gives 300 - 36 = 264. A
                // result of 0 (level 0) or above 300 (level 26 gives 312) falls back to the full
                // 300.
                var levelPaddingNumber = CurrentNodeLevel * 12;
                if (levelPaddingNumber > 300 || levelPaddingNumber == 0)
                {
                    ButtonWidth = 300;
                }
                else
                {
                    ButtonWidth = 300 - levelPaddingNumber;
                }

                RaisePropertyChanged("CurrentNodeLevel");
            }
        }

        public bool IfCanEdit
        {
            get { return ifCanEdit; }
            set
            {
                ifCanEdit = value;
                // Turning editing on saves the current text so an empty entry can be put back
                // later. It also hides the edit button and, after a 50 ms delay, focuses the box
                // and selects its text.
                if (value)
                {
                    lastName = TxtName.Text;
                    EditBtn.Visibility = Visibility.Collapsed;
                    TimerHelper.Deley(50, () =>
                    {
                        TxtName.Focus();
                        TxtName.SelectAll();
                    });
                }
                RaisePropertyChanged("IfCanEdit");
            }
        }

        public bool IfCanClickButton
        {
            get { return ifCanClickButton; }
            set
            {
                ifCanClickButton = value;
                RaisePropertyChanged("IfCanClickButton");
            }
        }

        public double ButtonWidth
        {
            get { return buttonWidth; }
            set
            {
                buttonWidth = value;
                RaisePropertyChanged("ButtonWidth");
            }
        }

        private Visibility isShow = Visibility.Hidden;
        private string _nodeName;
        private string _oldNodeName = string.Empty;
        private int _currentNodeLevel;
        private bool ifCanEdit;
        private string lastName = "";
        private bool ifCanClickButton;
        private double buttonWidth;

        public TreeViewItemNameEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enabling the box starts an edit the same way IfCanEdit does; disabling it shows the edit
        /// button again.
        /// </summary>
        private void Name_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox name = (TextBox) sender;
            if ((bool) e.NewValue)
            {
                lastName = name.Text;
                EditBtn.Visibility = Visibility.Collapsed;
                TimerHelper.Deley(50, () =>
                {
                    name.Focus();
                    name.SelectAll();
                });
            }
            else
            {
                if (EditBtn != null)
                {
                    EditBtn.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Enter commits the edit. An empty name is replaced by the text saved when editing began,
        /// and the box is disabled, which shows the edit button through Name_OnIsEnabledChanged.
        /// ModifyBook is then sent with Source.
        /// </summary>
        private void Name_OnKeyDown(object sender, KeyEventArgs e)
        {
            TextBox name = (TextBox) sender;
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(name.Text))
                {
                    name.Text = lastName;
                }

                name.IsEnabled = false;
                MessengerHelper.Send(SmartBlockEvents.ModifyBook, Source);
            }
        }

        /// <summary>
        /// Leaving the box ends the edit the same way Enter does, including putting back an empty
        /// name, but sends no ModifyBook message.
        /// </summary>
        private void Name_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox name = (TextBox) sender;
            if (string.IsNullOrEmpty(name.Text))
            {
                name.Text = lastName;
            }

            name.IsEnabled = false;
        }

        /// <summary>
        /// Only enables the text box. Saving the old name, hiding the button and focusing the box
        /// all happen in Name_OnIsEnabledChanged.
        /// </summary>
        private void EditBtn_OnClick(object sender, RoutedEventArgs e)
        {
            TxtName.IsEnabled = true;
        }
    }
}
