/*
 * A choice setting whose index change requires restarting the application. OnIndexChanging applies
 * the new index first, then queues RetrieveIndex with the old index on the main dispatcher. On Ok,
 * settings are force-saved and the app shuts down and runs a restart or shutdown script. On
 * cancel, the old index is put back.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.UtilityService;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.MessageService;
using System.Windows;
using UtilityService;
using Application = System.Windows.Application;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class NeedRestartChoicesViewModel : ChoicesViewModel
    {
       

        public NeedRestartChoicesViewModel(string name)
            : base(name)
        {
           
        }

        protected override void OnIndexChanging(int index)
        {
            // Read before the base call, because the base applies the new index.
            int oldIndex = Index;
            base.OnIndexChanging(index);
            if (index != oldIndex)
            {
                // For example, changing from index 2 to 5 queues RetrieveIndex(2), so a cancel
                // restores index 2.
                ServiceManager.MainDispatcher.BeginInvoke(new System.Action<int>(RetrieveIndex), oldIndex);
            }
        }

        private void RetrieveIndex(int oldIndex)
        {
            var hostManager = ServiceManager.Instance.GetService<IHostManager>();
            var restartTag = "RestartAppConfirmInfo";
            if (hostManager == null || !hostManager.CanRestartSoftware)
            {
                restartTag += "_old";
            }
            var result = ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning",restartTag);
            if (result == MessageBoxResultExtend.Ok)
            {
                var ss = ServiceManager.Instance.GetService<ISystemSettingManager>();
                ss.RaiseForceSaveModified();
                if (hostManager!=null)
                {
                    var helper = ServiceManager.Instance.GetService<IHormManager>();
                    if (helper != null) helper.CommitanddisalbeIF();
                    Application.Current.Shutdown();
                    // Unlike the boolean variant, there is no forced-shutdown option; only
                    // CanRestartSoftware picks the script.
                    hostManager.RunScript(hostManager.CanRestartSoftware? @"RestartApp.vbs" : @"ShutDown.vbs","");
                }
                else
                {
                   Logger.WriteLineError("There is no ShutDown command .");
                }
               
            }
            else
            {
                // Calls the base implementation directly, so reverting does not queue another
                // confirmation.
                base.OnIndexChanging(oldIndex);
            }
        }
    }
}
