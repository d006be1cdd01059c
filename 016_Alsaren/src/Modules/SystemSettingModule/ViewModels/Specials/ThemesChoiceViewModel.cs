/*
 * A theme choice that needs an application restart to apply. Each index change is applied through
 * the base class, then a confirmation carrying the previous index is queued on the main
 * dispatcher. Yes forces a settings save, calls CommitanddisalbeIF, shuts down and runs the
 * restart or shutdown script. No restores the previous index.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using UtilityService;
using System.Windows;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class ThemesChoiceViewModel : ChoicesViewModel
    {
        public const string ParameterKeyTheme = "Theme";

        public ThemesChoiceViewModel()
            : base(ParameterKeyTheme, false)
        {
        }
        protected override void OnIndexChanging(int index)
        {
            // The old index must be read before base.OnIndexChanging updates it, or the revert
            // would restore the new value.
            int old = Index;
            base.OnIndexChanging(index);
            ServiceManager.MainDispatcher.BeginInvoke(new Action<int>(RetrieveIndex), old);
        }

        void RetrieveIndex(int oldIndex)
        {
            IHostManager hostMgr = ServiceManager.Instance.GetService<IHostManager>();
            IMessageBoxService mb = ServiceManager.Instance.GetService<IMessageBoxService>();
            string resourceCode = "RestartAppConfirmInfo";
            // The _old suffix picks a different confirmation text when the host cannot restart the
            // software.
            if (hostMgr == null || !hostMgr.CanRestartSoftware)
            {
                resourceCode += "_old";
            }

            var result = mb.ShowMessageBox("Warning", resourceCode, MessageBoxButtonEnum.YesNo);

            if (result == MessageBoxResultExtend.Yes)
            {
                //Save system settings now, in case that the system settings might be saved after the app has restarted.
                ISystemSettingManager sysSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
                sysSetting.RaiseForceSaveModified();
                if (hostMgr != null)
                {
                    Infrastructure.UtilityService.IHormManager hmMgr = ServiceManager.Instance.GetService<Infrastructure.UtilityService.IHormManager>();
                    if (hmMgr != null) hmMgr.CommitanddisalbeIF();
                    Application.Current.Shutdown();
                    // RestartApp.vbs runs when the software can restart itself, otherwise
                    // ShutDown.vbs.
                    hostMgr.RunScript(hostMgr.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs", "");

                }
                else
                {
                    Logger.WriteLineError("There is no RestartOs command .");
                }
            }
            else
            {
                // This calls the base method directly rather than the override, so restoring the
                // old index does not queue another prompt.
                base.OnIndexChanging(oldIndex);
            }
        }
    }
}
