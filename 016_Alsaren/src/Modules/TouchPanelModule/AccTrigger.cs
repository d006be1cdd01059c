/*
 * Repeats a fixed step on a rotary view model's Index. The constructor applies the step once right
 * away, and then a DispatcherTimer applies it again every accIntervals milliseconds until Stop is
 * called. Each step goes through ChangeValue, which scales the step by the factor and logs the
 * index change.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.TouchPanelModule
{
    class AccTrigger
    {
        private readonly NamedViewModelBase _rotary;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private readonly float _accFactor;
        private readonly int _currentValue;
        private static bool DebugAccTrigger = false;


        public AccTrigger(NamedViewModelBase rotary, int accIntervals, float accFactor, int value)
        {
            _rotary = rotary;
            _accFactor = accFactor;
            _currentValue = value;
            _timer.Tick += OnAccTimeout;
            _timer.Interval = TimeSpan.FromMilliseconds(accIntervals);

            // Applies the first step now, without waiting one interval.
            OnAccTimeout(_timer, EventArgs.Empty);

            _timer.Start();
        }

        private void OnAccTimeout(object sender, EventArgs e)
        {
            Logger.WriteLineInfoIf(DebugAccTrigger, "Acc timer for {0} is time out", _rotary.Name);

            ChangeValue(_rotary, _currentValue, _accFactor);

            // Stopping and starting again makes the next tick count a full interval from this one.
            _timer.Stop();
            _timer.Start();
        }

        public static void ChangeValue(NamedViewModelBase rotary, int value, float accFactor = 1f)
        {

            if (accFactor != 1f)
            {
                // Rounding is to even at midpoints: value 5 with factor 0.5 gives 2.5, which
                // becomes 2, and value 3 with factor 1.5 gives 4.5, which becomes 4.
                value = (int)Math.Round(value * accFactor);
            }

            int originalIndex = rotary.Index;
            rotary.Index += value;

            Logger.ForceWriteLine("AuditTrial: Param<{0}>, index:{1}->{2}. display:{3}", rotary.Name, originalIndex, rotary.Index, rotary.Display);
        }

        public void Stop()
        {
            _timer.Stop();
        }
    }
}
