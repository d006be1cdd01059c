/*
 * Shows the progress of an upgrade package download and then offers to install it, with the caller
 * supplying the download and install callbacks. The caller assigns StartDownload, which runs once
 * on the window's first activation. Progress and completion reports are pushed into the window
 * through the Dispatcher, so they can be called from any thread. UpdateStatus stores the event
 * args whose PackageInfo is handed to both callbacks. HiddenCloseBtn switches the window into a
 * mode where every close attempt is cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// NewVersionDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewVersionDownloadWindow : BaseWindow
    {
        /// <summary>
        /// Translated once for the type and reused by the constructor and by BtnDownload_OnClick to
        /// reset the status text.
        /// </summary>
        private static readonly string NewVersionDowloading = TranslateHelper.Translate("NewVersionDowloading");
        private readonly Action<PackageInfo> _downloadAction;
        private readonly Action<PackageInfo> _installAction;

        /// <summary>
        /// Null until UpdateStatus is called, so a click before that passes a null PackageInfo to
        /// the callbacks through the ?. operator.
        /// </summary>
        private NewVersionFoundEventArgs _newVersionFoundEventArgs;

        private readonly IvCloudClientManager _clientManger;

        /// <summary>
        /// Set only by HiddenCloseBtn and never cleared here; it cancels closing in OnClosing, is
        /// checked again in OnCloseClick, and stops both finish branches from showing BtnClose.
        /// </summary>
        private bool _isHideCloseBtn;

        /// <summary>
        /// Activated fires each time the window regains focus, so this flag keeps StartDownload
        /// from starting a second download.
        /// </summary>
        private bool _isStartDownload;

        /// <summary>
        /// A public delegate field that must be assigned before the window is first activated; if
        /// it is null then, the flag is still set and no download starts from here.
        /// </summary>
        public Action StartDownload;

        public NewVersionDownloadWindow(Action<PackageInfo> downloadAction, Action<PackageInfo> installAction)
        {
            _clientManger = AppManager.Instance.GetManager<IvCloudClientManager>();
            _downloadAction = downloadAction;
            _installAction = installAction;
            // Named elements exist only after InitializeComponent, so the assignments below must
            // follow it.
            InitializeComponent();
            DownloadingStatus.Text = NewVersionDowloading;
            // Install and close stay hidden until OnDownloadUpgradePackageFinished reports success
            // or failure.
            BtnInstall.Visibility = Visibility.Collapsed;
            BtnClose.Visibility = Visibility.Collapsed;
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!_isStartDownload)
            {
                StartDownload?.Invoke();
                // The flag is set after the invoke, so if StartDownload throws, the next
                // activation tries again.
                _isStartDownload = true;
            }
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // OnClosing also runs for Close() called from code, so in forced mode the window
            // cannot be closed at all, not even by its own handlers.
            if (_isHideCloseBtn)
            {
                ///在必要升级时，阻止关闭
                e.Cancel = true;
            }
            else
            {
                base.OnClosing(e);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="e"></param>
        public void UpdateStatus(NewVersionFoundEventArgs e)
        {
            _newVersionFoundEventArgs = e;
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="isFinished"></param>
        public void OnDownloadUpgradePackageFinished(bool isFinished)
        {
            // Invoke is synchronous, so the download code that reports the result waits until the
            // UI has been updated.
            this.Dispatcher.Invoke(() =>
            {
                if (isFinished)
                {
                    ///下载完成
                    ProgressBarDownload.Value = 100;
                    ///强制升级时会隐藏关闭按钮
                    if (!_isHideCloseBtn)
                    {
                        BtnClose.Visibility = Visibility.Visible;
                    }
                    // Minimizing is hidden in both outcomes because the download is no longer
                    // running.
                    BtnMinimum.Visibility = Visibility.Collapsed;
                    BtnInstall.Visibility = Visibility.Visible;
                    DownloadingStatus.Text = TranslateHelper.Translate("NewVersionDownloaded");
                    // The window is restored, shown and activated in case the user minimized or
                    // hid it during the download, so the install button is in front of them.
                    WindowState = WindowState.Normal;
                    if (!IsVisible)
                    {
                        Show();
                    }
                    if (!IsActive)
                    {
                        Activate();
                    }
                }
                else
                {
                    ///下载失败就显示
                    if (!_isHideCloseBtn)
                    {
                        BtnClose.Visibility = Visibility.Visible;
                    }
                    BtnMinimum.Visibility = Visibility.Collapsed;
                    DownloadingStatus.Text = TranslateHelper.Translate("NewVersionDownloadFailed");
                }
            });
        }

        /// <summary>
        /// 下载中回调
        /// </summary>
        /// <param name="d"></param>
        public void OnDowloadingUpgradePackage(double d)
        {
            // The value is passed through as given; success later forces it to 100, the end of the
            // scale this window uses.
            this.Dispatcher.Invoke(() => { ProgressBarDownload.Value = d; });
        }


        private void BtnDownload_OnClick(object sender, RoutedEventArgs e)
        {
            // Close is hidden while the download runs, even outside forced mode; only the finish
            // handler shows it again.
            BtnClose.Visibility = Visibility.Collapsed;
            ProgressBarPanel.Visibility = Visibility.Visible;
            DownloadingStatus.Text = NewVersionDowloading;
            BtnMinimum.Visibility = Visibility.Visible;
            _downloadAction?.Invoke(_newVersionFoundEventArgs?.PackageInfo);
        }

        private async void BtnInstall_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The course is left before installing; if this throws, the install callback is
                // skipped and the exception is only logged.
                await AppManager.Instance.GetManager<ITrainingManager>().TeacherLeaveCourseAsync();
                _installAction?.Invoke(_newVersionFoundEventArgs?.PackageInfo);
            }
            catch (Exception exception)
            {
                // The handler is async void, so catching here keeps an exception from escaping to
                // the dispatcher.
                Logger.WriteLineError($"Install Error:{exception}");
            }
        }

        private void BtnMinimum_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            if (!_isHideCloseBtn)
            {
                Close();
            }

        }

        /// <summary>
        /// This is one-way, and it must run before the finish callback for the close button to stay
        /// hidden.
        /// </summary>
        public void HiddenCloseBtn()
        {
            BtnClose.Visibility = Visibility.Collapsed;
            _isHideCloseBtn = true;
        }
    }
}
