/*
 * Keeps the current status text, logs any non-empty text, raises StatusTextChanged and clears the
 * text after a configured number of seconds unless FixedStatusText is set. Every assignment
 * restarts one shared DispatcherTimer. When it ticks, the text is cleared and the timer is
 * stopped. PostInitialize must run first: it sets the timer's interval and attaches the tick
 * handler, and until then a started timer clears nothing.
 */
namespace Alsaren.Modules.StatusInfoModule
{
    using System;
    using System.Windows.Threading;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.Utilities;

    public class StatusInfoDisplayImpl : IStatusInfoDisplay, IPostInitialize
    {
        private string _statusText;

        private readonly DispatcherTimer _statusInfoTimer = new DispatcherTimer();

        public event EventHandler StatusTextChanged;

        public string StatusText
        {
            get
            {
                return _statusText;
            }

            set
            {
                _statusText = value;
                if (!string.IsNullOrEmpty(_statusText))
                {
                    Logger.ForceWriteLine("StatusText:{0}", _statusText);
                }

                // Stop before Start restarts the countdown, so each new text gets the full display
                // time rather than what remained for the previous one.
                _statusInfoTimer.Stop();
                _statusInfoTimer.Start();
                var statusTextChanged = StatusTextChanged;
                if (statusTextChanged != null)
                {
                    statusTextChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Shows the text of the key in the current language.
        /// </summary>
        public string StatusKey
        {
            set { StatusText = TranslateHelper.Translate(value); }
        }

        /// <summary>
        /// While set, the text stays until it is replaced instead of clearing after the display time.
        /// </summary>
        public bool FixedStatusText { get; set; }

        void IPostInitialize.PostInitialize()
        {
            // The setting is a count of seconds, with "5" as the default, and Convert.ToInt32
            // throws on a value that is not a whole number.
            var maxDisplayedTime = Convert.ToInt32(ResourceManager.AppSettings("Status", "MaxDisplayedTimeForText", "5"));
            _statusInfoTimer.Interval = TimeSpan.FromSeconds(maxDisplayedTime);
            _statusInfoTimer.Tick += OnStatusInfoTimeout;
        }

        private void OnStatusInfoTimeout(object sender, EventArgs e)
        {
            if (!FixedStatusText)
            {
                // Clearing goes through the setter, so listeners are notified and the timer is
                // restarted.
                StatusText = string.Empty;
            }
            // Stopping after the clear ends the restart the setter just made, so an empty text
            // does not keep ticking. While the text is fixed, the timer simply stops and the text
            // stays.
            _statusInfoTimer.Stop();
        }
    }
}
