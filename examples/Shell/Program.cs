// 宿主的部分，用来试用这个tab页：用 MEF 找到 "IHomeTabItem" 导出的tab页，显示它的 TabView 并调用 RefreshShow；
// 弹窗模型 IsShow 打开时把它的视图放到tab页上方，关闭时移走；最上面叠放加载、确认和提示界面。
using System;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using DalviTra;

namespace Shell
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Startup is raised from inside Run, so ShowMainWindow executes on the UI thread after
            // the application object exists and before any window is shown.
            Application app = new Application();
            // 在界面线程的消息循环里组装，view model 记下的是 WPF 的 SynchronizationContext
            app.Startup += (sender, e) => ShowMainWindow(app);
            app.Run();
        }

        private static void ShowMainWindow(Application app)
        {
            // The catalog covers only the assembly that defines IHomeTabItem, and GetExportedValue
            // throws unless exactly one export under the contract name "IHomeTabItem" is found
            // there.
            CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(IHomeTabItem).Assembly));
            IHomeTabItem tab = container.GetExportedValue<IHomeTabItem>("IHomeTabItem");

            Grid root = new Grid();
            // Children of a Grid with no rows or columns overlap in insertion order, so each later
            // child is drawn above the earlier ones; this order gives the tab, alert, loading,
            // confirm and tip layering.
            root.Children.Add(tab.TabView);

            // 弹窗层：在tab页上方
            Grid alertLayer = new Grid();
            root.Children.Add(alertLayer);
            if (tab is IHomeTabItemNeedAlert needAlert)
            {
                foreach (IHomeAlert vm in needAlert.GetHomeAlertVMs())
                {
                    // Each handler captures its own alert and its own view variable, so showing
                    // one alert never touches another alert's view.
                    IHomeAlert alert = vm;
                    // The view is created on the first show and then reused for every later show.
                    UserControl view = null;
                    // This is an assignment rather than +=, so it replaces whatever handler the
                    // alert already held.
                    alert.IsShowChangedEvent = () =>
                    {
                        if (alert.IsShow)
                        {
                            if (view == null)
                            {
                                view = needAlert.GetHomeAlertView(alert);
                                // 视图自己没设 DataContext 时用弹窗模型
                                if (view.DataContext == null)
                                    view.DataContext = alert;
                            }
                            // Without this check a repeated show would add the same element twice,
                            // which WPF rejects because an element can have only one parent.
                            if (!alertLayer.Children.Contains(view))
                                alertLayer.Children.Add(view);
                        }
                        else if (view != null)
                        {
                            // Only the element is detached; the view instance is kept so the next
                            // show can add it back.
                            alertLayer.Children.Remove(view);
                        }
                    };
                }
            }

            // 加载、确认、提示：最上面
            root.Children.Add(new LoadingView());
            root.Children.Add(new SmallFilletDialogView());
            root.Children.Add(new TipView());

            Window window = new Window { Title = "AI课件", Width = 1200, Height = 800, Content = root };
            app.MainWindow = window;
            window.Show();
            // RefreshShow runs after Show, so the tab page is already inside a visible window when
            // it refreshes.
            tab.RefreshShow();
        }
    }
}
