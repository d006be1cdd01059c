/*
 * Exposes whether the touch screen is enabled through SupportTouch, mirrored from
 * MonitorConfiguration.IsEnableTouch. The constructor reads it once, and Initialize subscribes
 * once to the hard keyboard service so later runtime changes refresh it.
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.InputServices;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Modules.TouchPanelModule
{
    public class TouchStateViewModel:ViewModel
    {
        private bool _supportTouch;
        private bool _initializedCursorEvent;

        public bool SupportTouch
        {
            get { return _supportTouch; }
            private set
            {
                if(_supportTouch!=value)
                {
                    _supportTouch = value;
                    RaisePropertyChanged(() => SupportTouch);
                }
            }
        }
        public TouchStateViewModel()
        {
            // Reads the value at construction, so bindings see it before Initialize is called.
            OnRunTimeOpenCursorOnTouchScreen(null, System.EventArgs.Empty);
        }
        public void Initialize()
        {
            // The flag makes repeated Initialize calls do nothing; it is set even when the service
            // is missing, so no later call retries the subscription.
            if (!_initializedCursorEvent)
            {
                var hardkeyboardService = Infrastructure.ServiceManager.Instance.GetService<IHardkeyboardService>();
                if (hardkeyboardService != null)
                {
                    hardkeyboardService.RunTimeOpenCursorOnTouchScreen += OnRunTimeOpenCursorOnTouchScreen;
                }
                OnRunTimeOpenCursorOnTouchScreen(null, System.EventArgs.Empty);
                _initializedCursorEvent = true;
            }
        }

        void OnRunTimeOpenCursorOnTouchScreen(object sender, System.EventArgs e)
        {
             // A change notification is raised only when the value actually differs.
             SupportTouch = MonitorConfiguration.IsEnableTouch;
        }
    }
}
