/*
 * Turns the adorner's time, read as seconds, into a minutes:seconds string on every update.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.CBI.View
{
    public class CBITimeMarkViewModel : SychroAdornerViewModel<CBITimeMark>
    {
        private string _time;

        public string Time
        {
            get { return _time; }
            private set
            {
                // Raises a change notification only when the formatted text actually differs.
                if (_time != value)
                {
                    _time = value;
                    RaisePropertyChanged(() => Time);
                }
            }
        }

        public CBITimeMarkViewModel(CBITimeMark adorner, IViewPort viewPort) : base(adorner, viewPort)
        { }

        protected override void OnUpdate(bool viewPortChanged)
        {
            base.OnUpdate(viewPortChanged);

            var ts = new TimeSpan(0);

            try
            {
                // FromSeconds throws on NaN or out-of-range values; the time then stays zero and
                // shows "00:00".
                ts = TimeSpan.FromSeconds(Adorner.Time);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CBITimeMarkViewModel.OnTimeChanged, invalid adorner time {0}, ex:{1}", Adorner.Time, ex.Message);
            }

            // Hours are dropped, so 3725 seconds (1:02:05) shows as "02:05".
            Time = ts.ToString(@"mm\:ss");
        }
    }
}
