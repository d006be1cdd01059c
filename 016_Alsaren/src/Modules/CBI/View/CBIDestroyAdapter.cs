/*
 * Adds a timed countdown to BoolParameterAdapter. When the parameter turns true, the target is
 * disabled and its description shows the translated text plus the seconds left. The starting count
 * is "CBIDestroyCountdown" from the CBI configuration, or 5 if not set. A one-second dispatcher
 * timer counts down and redraws the text, and once the count drops below zero StoptDestroy stops
 * the timer, sets the parameter to false and restores the text and enabled state.
 */
using System;
using System.Windows.Threading;

using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.CBI.View
{
    public class CBIDestroyAdapter : BoolParameterAdapter
    {
        private int _countdown;

        private readonly string _description;
        private readonly DispatcherTimer _timer;

        public CBIDestroyAdapter(RecordParams parameterId, string description)
            : base(parameterId)
        {
            _description = description;
            _timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle){Interval = TimeSpan.FromSeconds(1)};
            _timer.Tick += TimerTick;
        }

        private void TimerTick(object sender, EventArgs args)
        {
            // Starting from 5, the ticks show 4, 3, 2, 1 and 0. The sixth tick briefly writes
            // "(-1s)" before StoptDestroy replaces it.
            _countdown--;
            TargetViewModel.Description = string.Format("{0}({1}s)", TranslateHelper.Translate(_description), _countdown);
            if (_countdown < 0)
            {
                StoptDestroy();
            }
        }

        public void StoptDestroy()
        {
            _timer.Stop();

            if (Parameter != null)
            {
                // If this raises a value change, the false value skips the countdown branch in
                // OnParamterValueChanged.
                Parameter.SetFromObject(false);
            }

            TargetViewModel.Description = TranslateHelper.Translate(_description);
            TargetViewModel.IsEnabled = true;
        }

        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);

            if (Parameter != null)
            {
                var destroying = ((BoolParameter)Parameter).Value;
                if (destroying)
                {
                    _countdown = ResourceManager.GetValue<int>("CBI", "CBIDestroyCountdown", 5);
                    TargetViewModel.Description = string.Format("{0}({1}s)", TranslateHelper.Translate(_description), _countdown);
                    _timer.Start();

                    TargetViewModel.IsEnabled = false;
                }
            }
        }
    }
}
