/*
 * Shows the countdown seconds of an AutoSaveCountdownMark adorner as minutes:seconds text for
 * binding, refreshed each time the base adorner view model runs its update.
 */
using System;
using System.Windows;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.CBI.View
{
    public class AutoSaveCountdownMarkViewModel : SychroAdornerViewModel<AutoSaveCountdownMark>
    {
        private string _countdown;

        public string Countdown
        {
            get { return _countdown; }
            private set
            {
                // The change check keeps updates that produce the same text from raising a
                // notification.
                if (_countdown != value)
                {
                    _countdown = value;
                    RaisePropertyChanged(() => Countdown);
                }
            }
        }

        public AutoSaveCountdownMarkViewModel(AutoSaveCountdownMark adorner, IViewPort viewPort)
            : base(adorner, viewPort)
        {
        }

        protected override void OnUpdate(bool viewPortChanged)
        {
            base.OnUpdate(viewPortChanged);

            var timeSpan = TimeSpan.FromSeconds(Adorner.Countdown);
            // The colon is escaped because custom TimeSpan formats need literal characters
            // escaped. For example, 75 seconds gives "01:15", and 3725 seconds gives "02:05"
            // because mm holds only the minutes component.
            Countdown = timeSpan.ToString(@"mm\:ss");
        }
    }
}
