/*
 * Shows the screen-adjust image as a modal that closes itself: after TimeOut the delayed action
 * runs Submit and then sets FinishedManualResetEvent, so other code can wait on that event for the
 * modal to finish.
 */
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials
{
    public class AutoAdjusModalUitViewModel : ModalUiViewModel
    {
        /// <summary>
        /// Delay handed to DelayAction before the modal submits itself.
        /// </summary>
        public const int TimeOut = 4000;
        public string ImageSource { get; private set; }
        private DelayAction _delayClose;
        public ManualResetEvent FinishedManualResetEvent;
        public AutoAdjusModalUitViewModel()
        {
            FinishedManualResetEvent = new ManualResetEvent(false);
            // Image path is resolved relative to the application root.
            ImageSource = Path.Combine(ServiceManager.RootPath, @"..\etc\systemsetting\LCDTests\ScreenAdjust.png");
            _delayClose = new DelayAction(TimeOut, DispatcherPriority.Normal, () =>
            {
                // Submit runs before the event is set, so a waiter resumes only after the modal
                // has submitted.
                Submit.Execute(this);
                FinishedManualResetEvent.Set();
            });
            _delayClose.BeginInvoke();
        }
    }
}
