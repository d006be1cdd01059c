/*
 * Settings entry with an "Auto" button for one monitor. IsSupportAutoAdjust is set once, from the
 * monitor passed in. Pressing the button asks the monitor settings service to auto-adjust the
 * monitor when both exist, and then opens the self-closing adjust modal in a "BlankWindow". Any
 * exception on that path is logged and not rethrown.
 */
using System;
using System.Linq.Expressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.StorageVolumeService.BacklightConfig;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials
{
    public class AutoAdjustViewModel : NamedViewModelBase
    {
        private readonly MonitorInfo _monitor;
        private bool _isSupportAutoAdjust;
        public ButtonCommand AutoAdjustCommand { get; private set; }

        /// <summary>
        /// 指定Secondary Monitor是否支持Auto Adjust
        /// </summary>
        public bool IsSupportAutoAdjust
        {
            get
            {
                return _isSupportAutoAdjust;
            }
            set
            {
                // Raises the change on every set, even when the value is the same.
                _isSupportAutoAdjust = value;
                RaisePropertyChanged(() => IsSupportAutoAdjust);
            }
        }

        public AutoAdjustViewModel(string name, MonitorInfo monitor)
            : base(name)
        {
            _monitor = monitor;
            // A null monitor counts as not supporting auto adjust.
            IsSupportAutoAdjust = _monitor != null && _monitor.IsSupportAutoAdjust;
            AutoAdjustCommand = new ButtonCommand("Auto", OnAutoAdjustExecute) {Description = "Auto"};
        }

        private void OnAutoAdjustExecute(object args)
        {
            try
            {
                IMonitorSettingsService monitorSettingsService = ServiceManager.Instance.GetService<IMonitorSettingsService>();
                // If the service or the monitor is missing, the adjust call is skipped but the
                // modal is still shown.
                if (monitorSettingsService!=null && _monitor!=null)
                {
                    monitorSettingsService.AutoAdjust(_monitor);
                }
                AutoAdjusModalUitViewModel adjust = new AutoAdjusModalUitViewModel();
                IUiService uiService = ServiceManager.Instance.GetService<IUiService>();
                var window = uiService.CreateWindow("BlankWindow",adjust);
                // If no window is created, nothing is shown and the modal's timer still runs.
                if (window != null)
                {
                    uiService.ShowUi(window);
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is logged; the command finishes without error.
                Logger.WriteLineError("Set AutoAdjust error:{0}",exception.Message);
            }
           
        }
    }
}
