/*
 * A checkbox for the SimpleUI setting that requires an application restart to take effect. When
 * the new state differs from the stored parameter, a confirmation is queued on the main
 * dispatcher. Yes forces a settings save, calls CommitanddisalbeIF, shuts the application down and
 * runs a restart or shutdown script. No, a missing device manager, or a full user disk flips the
 * checkbox back.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using UtilityService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    class SimpleUIViewModel : BoolViewModel
    {
        public const string ParameterKeySimpleUi = "SimpleUI";
        public SimpleUIViewModel()
            : base(ParameterKeySimpleUi)
        {
            IsCheckedChanged += OnIsCheckedChanged;
        }

        void OnIsCheckedChanged(object sender, EventArgs e)
        {
            ISystemSettingManager systemSettings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var simpleUi = systemSettings.Parameters.GetItem<BoolParameter>(ParameterKeySimpleUi);
            // The prompt is queued only when IsChecked differs from the stored value, and
            // BeginInvoke defers it until the current change handling has returned.
            if (simpleUi.Value != IsChecked)
                ServiceManager.MainDispatcher.BeginInvoke(new Action(SimpleUIChanged));
        }

        /// <summary>
        /// Restart app when UI mode changed.
        /// </summary>
        void SimpleUIChanged()
        {
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // Without a device manager, or when the user-defined path's disk is full, the prompt
            // is skipped and the change is undone at the end.
            if (deviceManager != null && !deviceManager.IsDiskFull(ServiceManager.UserDefinedPath, true))
            {
                IMessageBoxService mb = ServiceManager.Instance.GetService<IMessageBoxService>();
                string resourceCode = "RestartAppConfirmInfo";

                IHostManager hostMgr = ServiceManager.Instance.GetService<IHostManager>();
                // The _old suffix picks a different confirmation text when the host cannot restart
                // the software.
                if (hostMgr == null || !hostMgr.CanRestartSoftware)
                {
                    resourceCode += "_old";
                }

                var result = mb.ShowMessageBox("Warning", resourceCode, MessageBoxButtonEnum.YesNo);
                if (result == MessageBoxResultExtend.Yes)
                {
                    //Save system settings now, in case that the system settings might be saved after the app has restarted.
                    ISystemSettingManager sysSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    // The settings are saved before shutdown, as the inline comment explains.
                    sysSetting.RaiseForceSaveModified();
                    if (hostMgr != null)
                    {
                        Infrastructure.UtilityService.IHormManager hmMgr = ServiceManager.Instance.GetService<Infrastructure.UtilityService.IHormManager>();
                        if (hmMgr != null)  hmMgr.CommitanddisalbeIF();

                        System.Windows.Application.Current.Shutdown();
                        // RestartApp.vbs runs when a restart is possible, otherwise ShutDown.vbs,
                        // after Shutdown has been requested.
                        hostMgr.RunScript(hostMgr.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs", "");
                    }
                    else
                    {
                        Logger.WriteLineError("There is no RestartOs command .");
                    }
                    // On Yes the new state is kept, even when no host manager exists and only an
                    // error is logged.
                    return;
                }
            }
            // Reached on No or when the disk check failed; it restores the previous state.
            IsChecked = !IsChecked;
        }
    }
}
