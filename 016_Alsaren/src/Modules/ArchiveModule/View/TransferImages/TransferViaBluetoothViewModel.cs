/*
 * Hosts a Bluetooth sender for the given images in a modal window and limits device discovery to
 * the window's lifetime. Discovery starts in the constructor and stops on application exit, on
 * session end or when the window closes. OnClosed also removes every subscription the constructor
 * added. Dongle status changes are checked against NeedRestartForDongleWorks, and when a restart
 * is needed the user is asked on the main dispatcher whether to shut down and run the shutdown
 * script.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Infrastructure.Utilities;
using UtilityService;
using Alsaren.Infrastructure.UtilityService;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class TransferViaBluetoothViewModel : ModalUiViewModel
    {
        public BlueToothSenderViewModel BluetoothSender { get; private set; }

        public TransferViaBluetoothViewModel(IEnumerable<ViewModeImage> images)
        {
            BluetoothSender = new BlueToothSenderViewModel(images);
            Application.Current.Exit += OnExit;
            Application.Current.SessionEnding += OnEnding;
            BluetoothDongleChecker.Instance.BluetoothDongleStatusChanged += InstanceOnBluetoothDongleStatusChanged;
            // Called once with nulls so a dongle that already needs a restart is reported at once,
            // not only on the next status change.
            InstanceOnBluetoothDongleStatusChanged(null, null);
            BluetoothSender.StarDiscover();
        }

        private void InstanceOnBluetoothDongleStatusChanged(object sender, EventArgs eventArgs)
        {
            if (BluetoothDongleChecker.Instance.NeedRestartForDongleWorks)
            {
                ShowRestartMessageBox();
            }
        }

        private void ShowRestartMessageBox()
        {
            // Invoke runs the prompt synchronously on the main dispatcher, so the thread that
            // raised the status event waits until the user answers.
            ServiceManager.MainDispatcher.Invoke((Action)(() =>
            {
                var messageBox = ServiceManager.Instance.GetService<IMessageBoxService>();
                var message = TranslateHelper.Translate("NewBluetoothDongleDetected", true, false)
                              + TranslateHelper.Translate("RestartAppConfirmInfo_old", true, false);
                var result = messageBox.ShowMessageBox(string.Empty,
                    message, MessageBoxButtonEnum.YesNo);
                if (result == MessageBoxResultExtend.Yes)
                {
                    // 2017-04-10  校准依次为，关硬键盘，关自己的运行程序，启动关机脚本
                    var iHandWareManager = ServiceManager.Instance.GetService<UtilityService.IHostManager>();

                    // Without an IHostManager a Yes answer does nothing; IHormManager is optional.
                    if(iHandWareManager != null)
                    {
                        var iHormManager = ServiceManager.Instance.GetService<IHormManager>();
                        if (iHormManager != null) iHormManager.CommitanddisalbeIF();
                        Application.Current.Shutdown();
                        iHandWareManager.RunScript("ShutDown.vbs", "");
                    }
                }
            }));
        }

        /// <summary>
        /// Discovery is stopped when the Windows session ends as well as on a normal exit.
        /// </summary>
        private void OnEnding(object sender, SessionEndingCancelEventArgs e)
        {
            if (BluetoothSender != null)
            {
                BluetoothSender.StopDiscover();
            }
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            if (BluetoothSender != null)
            {
                BluetoothSender.StopDiscover();
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            if (BluetoothSender != null)
            {
                BluetoothSender.StopDiscover();
            }
            // The checker singleton and Application.Current outlive this window, so the handlers
            // are removed to stop them calling into a closed view model.
            BluetoothDongleChecker.Instance.BluetoothDongleStatusChanged -= InstanceOnBluetoothDongleStatusChanged;
            Application.Current.Exit -= OnExit;
            Application.Current.SessionEnding -= OnEnding;
        }
    }
}
