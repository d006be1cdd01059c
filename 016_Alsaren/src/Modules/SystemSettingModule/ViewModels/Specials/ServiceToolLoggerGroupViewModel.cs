/*
 * Exports trace logs to USB and records user-typed issue reports in the log. The download button
 * is enabled only while at least one USB storage volume is present. That is checked at
 * construction and again whenever the device manager reports a USB volume change. Reports are read
 * from a TextBox passed as the command parameter, written with ForceWriteLine and then cleared.
 */
using System;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// A GroupViewModel for service tool download logger use
    /// </summary>
    public class ServiceToolLoggerGroupViewModel : GroupViewModel
    {
        private ServiceToolUtility _serviceToolUtility;

        /// <summary>
        /// To export all the logger files that system traced to USB
        /// </summary>
        public ButtonCommand DownloadLogFiles
        {
            get; private set;
        }

        /// <summary>
        /// Report the problem description to the log file
        /// </summary>
        public ButtonCommand ReportIssue
        {
            get; private set;
        }

        public ServiceToolLoggerGroupViewModel(string name)
            : base(name)
        {
            DownloadLogFiles = new ButtonCommand("Download", OnDownloadLogFiles) { Description = "Download" };
            ReportIssue = new ButtonCommand("ReportIssue", OnReportIssue) { Description = TranslateHelper.Translate("Report") };
            // Without a service manager the constructor stops here, so no volume event is
            // subscribed and _serviceToolUtility stays null.
            if (ServiceManager.Instance == null) return;
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            deviceManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
            DownloadLogFiles.IsEnabled = deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
            _serviceToolUtility = new ServiceToolUtility();
        }

        private void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs eventArgs)
        {
            // Events for other volume types are ignored; the sender is cast back to IDeviceManager
            // to recount the USB volumes.
            if (eventArgs.StorageVolumeType == StorageVolumeType.USB)
            {
                var storageVolumeManager = (IDeviceManager)sender;
                DownloadLogFiles.IsEnabled = storageVolumeManager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
            }
        }

        private void OnDownloadLogFiles(object args)
        {
            _serviceToolUtility.DownloadLog();
        }

        private void OnReportIssue(object args)
        {
            // The command parameter has to be the TextBox itself; anything else, or empty text,
            // does nothing. Whitespace-only text passes the check and is trimmed to an empty
            // report.
            TextBox textBox = args as TextBox;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
            {
                var issue = textBox.Text.Trim();
                // Entering exactly this text, after trimming, throws an ApplicationException
                // instead of logging.
                if (issue == "VINNOTEST_CRASHME")
                {
                    throw new ApplicationException("Test crash");
                }

                var content = string.Format("Report Issue: {0}", issue);
                // The logged line is "Report Issue: " followed by the trimmed text, and the box is
                // emptied only after it has been written.
                Logger.ForceWriteLine(content);
                textBox.Text = string.Empty;
            }
        }
    }
}
