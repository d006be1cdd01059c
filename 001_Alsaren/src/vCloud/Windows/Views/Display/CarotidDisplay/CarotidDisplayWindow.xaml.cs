using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels;
using Alsaren.IUS.Common.Log;
//using Alsaren.IUS.Common.Setting; (declared nowhere; nothing of it is used)
//using Alsaren.vCloud.Common.Client.Business; (declared nowhere; nothing of it is used)
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.Common.ViewModels; (declared nowhere; nothing of it is used)
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Carotid3D;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.Reporting.ViewModels; (declared nowhere; nothing of it is used)
//using Alsaren.vCloud.Common.Client.Shared.Plugins.WorkList.ViewModels.Common; (declared nowhere; nothing of it is used)
//using Alsaren.vCloud.Common.Data; (declared nowhere; nothing of it is used)
//using Alsaren.vCloud.Common.Storage.Entity; (declared nowhere; nothing of it is used)
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Display.CarotidDisplay;
//using vCloud.Windows.Views.Reporting.ViewModels; (declared nowhere; nothing of it is used)

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    /// <summary>
    /// CarotidDisplayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CarotidDisplayWindow : BaseWindow
    {
        public CarotidDisplayWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[]
           {
              Header
           };
        }
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var viewModel = (e.NewValue as CarotidDisplayPageViewModel);
                // The 3D panel view model is created through a factory supplied by this window,
                // only when a CarotidDisplayPageViewModel arrives.
                viewModel?.CreateDisplayPanelViewModel(()=> { return new Carotid3DDisplayPanelViewModel(); });
            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled: the view model's close command runs and the window is
            // only hidden, so the same instance can be shown again.
            var viewModel = this.DataContext as CarotidDisplayPageViewModel;
            viewModel?.CloseCommand.Execute(null);
            this.Hide();
            e.Cancel = true;
            base.OnClosing(e);
        }
        /// <summary>
        /// On a close request the parsed 3D model data is released first, then the window is hidden
        /// on its UI thread because the request may come from another thread.
        /// </summary>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            //Parse3DModelManager释放资源
            AppManager.Instance.GetManager<IParse3DModelManager>().Release3DModelData();

            //隐藏当前窗口
            this.Dispatcher.Invoke(() =>
            {
                Hide();
            });
        }

        protected override void DoShow()
        {
            // An already visible window is restored and brought to the front instead of being
            // shown a second time.
            if (Visibility == Visibility.Visible)
            {
                //如果窗口已经处于显示状态，则将页面切换至最前
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Maximized;
                }
                this.Focus();
                this.Activate();
            }
            else
            {
                WindowState = WindowState.Maximized;
                base.DoShow();
            }
            // Both paths end maximized and listed in the taskbar.
            ShowInTaskbar = true;
            WindowState = System.Windows.WindowState.Maximized;
        }
    }
}
