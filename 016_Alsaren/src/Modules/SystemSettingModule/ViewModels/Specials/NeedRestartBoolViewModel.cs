/*
 * A boolean setting whose change requires restarting or shutting down the application. When
 * IsChecked differs from the stored BoolParameter of the same name, a confirmation is queued on
 * the main dispatcher. On Ok, settings are force-saved, the optional callback runs, and the app
 * shuts down and runs a restart or shutdown script. On cancel, the checkbox is flipped back.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.UtilityService;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using System;
using System.Windows;
using UtilityService;
using Application = System.Windows.Application;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices.Upgrade;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class NeedRestartBoolViewModel : BoolViewModel
    {
        /// <summary>
        /// When true, both the "_old" message and the shutdown script are used, even if the host
        /// can restart the software.
        /// </summary>
        private readonly bool _forceShutDown;
        private readonly Action _valueChangedCallBack;
        public NeedRestartBoolViewModel(string paramterName, bool forceShutDown = false, Action valueChangedCallBack = null)
            : base(paramterName)
        {
            _forceShutDown = forceShutDown;
            _valueChangedCallBack = valueChangedCallBack;
        }

        /// <summary>
        /// Comparing with the stored value means that flipping IsChecked back after a cancel, which
        /// matches the stored value again, does not prompt a second time. A missing parameter never
        /// prompts.
        /// </summary>
        protected override void  OnIsCheckedChanged()
        {
            var ss = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var p = ss.Parameters.GetItem<BoolParameter>(Name);
            if (p != null && p.Value != IsChecked)
            {
                // The prompt is queued rather than shown inline, so it appears after the current
                // change has finished.
                ServiceManager.MainDispatcher.BeginInvoke(new Action(OnParameterValueChanging));
            }
        }

        private void OnParameterValueChanging()
        {
            var messagebox = ServiceManager.Instance.GetService<IMessageBoxService>();
            var restartTag = "RestartAppConfirmInfo";
            var host = ServiceManager.Instance.GetService<IHostManager>();
            // The "_old" message variant is chosen when there is no host, when the host cannot
            // restart, or when shutdown is forced.
            if (host == null || !host.CanRestartSoftware|| _forceShutDown)
            {
                restartTag += "_old";
            }
            var result = messagebox.ShowMessageBox("Warning", restartTag);
            if (result == MessageBoxResultExtend.Ok)
            {
                var ss = ServiceManager.Instance.GetService<ISystemSettingManager>();
                // Settings are saved before the callback and before shutdown, so the new value
                // persists across the restart.
                ss.RaiseForceSaveModified();
                if (_valueChangedCallBack != null)
                {
                    _valueChangedCallBack.Invoke();
                }
                if (host != null)
                {
                    var helper = ServiceManager.Instance.GetService<IHormManager>();
                    if (helper != null) helper.CommitanddisalbeIF();
                    // Shutdown is requested first, and the script is started after it; the script
                    // is ShutDown.vbs under the same conditions that chose the "_old" message, and
                    // RestartApp.vbs otherwise.
                    Application.Current.Shutdown();
                    host.RunScript(!host.CanRestartSoftware||_forceShutDown? @"ShutDown.vbs":@"RestartApp.vbs", "");
                }
                else
                {
                    // Without a host, the settings are still saved but no restart or shutdown
                    // happens.
                    Logger.WriteLineError("There is no RestartOs command .");
                }

            }
            else
            {
                // Restores the stored value; the resulting change passes the equality check in
                // OnIsCheckedChanged without prompting again.
                IsChecked = !IsChecked;
            }
        }

    }
}
