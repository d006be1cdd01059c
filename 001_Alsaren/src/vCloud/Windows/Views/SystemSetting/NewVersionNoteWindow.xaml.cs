/*
 * Shows the result of a version check in a modal window and lets the user confirm, download or
 * install. UpdateStatus stores the check result and, on the UI thread, resets the indicator and
 * buttons before setting them by status. A forced update hides the close button. Download hides
 * the window, hands the package to the download callback and then closes the window.
 */
using System;
using System.Text;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Messages.Upgrade;

using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// NewVersionNoteWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewVersionNoteWindow : ModalWindow
    {
        private readonly Action<PackageInfo> _downloadAction;
        private readonly Action<PackageInfo> _installAction;

        /// <summary>
        /// Kept so the button handlers can pass its PackageInfo on; it stays null until
        /// UpdateStatus runs.
        /// </summary>
        private NewVersionFoundEventArgs _newVersionFoundEventArgs;

        public NewVersionNoteWindow(Action<PackageInfo> downloadAction, Action<PackageInfo> installAction) : base(true)
        {
            _downloadAction = downloadAction;
            _installAction = installAction;
            InitializeComponent();
        }

        public void UpdateStatus(NewVersionFoundEventArgs e)
        {
            _newVersionFoundEventArgs = e;
            // Marshalled through the Dispatcher so the check result can be delivered from any
            // thread.
            Dispatcher.Invoke(() =>
            {
                var n = e.PackageInfo;
                // A null PackageInfo is treated like an optional update and keeps the close button
                // visible.
                if (n != null && n.UpgadeType == UpgradeTypeEnum.ForcibleUpdate)
                {
                    BtnClose.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BtnClose.Visibility = Visibility.Visible;
                }
                // Resetting these on every call stops a flag from an earlier status staying on
                // screen.
                NoteDesc.Visibility = Visibility.Visible;
                ExclamatoryFlag.Visibility = Visibility.Collapsed;
                RightFlag.Visibility = Visibility.Collapsed;
                BtnComfirm.Visibility = Visibility.Collapsed;

                // A status not listed here leaves the reset state: the description is visible with
                // no flag and no confirm button.
                switch (e.VersionCheckStatus)
                {
                    case VersionCheckStatus.NoNewVersion:
                        RightFlag.Visibility = Visibility.Visible;
                        BtnComfirm.Visibility = Visibility.Visible;
                        BtnDownload.Visibility = Visibility.Collapsed;
                        TextDesc.Text = TranslateHelper.Translate("CurrentIsLatestVersion");
                        break;
                    case VersionCheckStatus.NewVersionCanBeDownloaded:
                    case VersionCheckStatus.NewVersionFoundAndOptional:
                        ExclamatoryFlag.Visibility = Visibility.Visible;
                        // These branches call StringBuilder, which reads e.PackageInfo without a
                        // null check, so they need a package.
                        TextDesc.Text = StringBuilder(e);
                        break;
                    case VersionCheckStatus.NewVersionFoundAndForce:
                        ExclamatoryFlag.Visibility = Visibility.Visible;
                        TextDesc.Text = StringBuilder(e);
                        break;
                }
            });
        }

        /// <summary>
        /// Builds the text from a first line with the translated "FoundNewVersion" text and the
        /// version. A second line with the description is added only if the description is
        /// non-empty. For example, version 2.1 with an empty description gives one line ending in a
        /// newline.
        /// </summary>
        private static string StringBuilder(NewVersionFoundEventArgs e)
        {
            var v = e.PackageInfo.Version;
            var sb = new StringBuilder();
            sb.AppendLine($"{TranslateHelper.Translate("FoundNewVersion")} {v}");

            var description = e.PackageInfo.Description;

            if (!string.IsNullOrEmpty(description))
            {
                sb.AppendLine(description);
            }

            return sb.ToString();
        }

        private void BtnComfirm_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnDownload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                BtnClose.Visibility = Visibility.Collapsed;
                NoteDesc.Visibility = Visibility.Hidden;
                BtnDownload.Visibility = Visibility.Collapsed;

                // The window is hidden before the callback runs, so it is out of view while the
                // download is being started.
                Hide();

                _downloadAction?.Invoke(_newVersionFoundEventArgs?.PackageInfo);

                // This is reached only if the callback returns normally; if the callback throws,
                // the exception is logged and the window stays hidden but open.
                Close();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"BtnDownload_OnClick exception:{ex}");
            }
        }

        private void BtnInstall_OnClick(object sender, RoutedEventArgs e)
        {
            _installAction?.Invoke(_newVersionFoundEventArgs?.PackageInfo);
        }

        private void BtnMinimum_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// No forced-mode guard is applied here; forced updates rely only on the close button being
        /// hidden.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
