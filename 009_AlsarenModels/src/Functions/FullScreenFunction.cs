using System;
using Alsaren.Models.Base;

namespace Alsaren.Models.Functions
{
    /// <summary>
    /// Written from its callers: the layout schema's full-screen switch (the touch panel's
    /// FullScreen button, the extended video output, the visuals' layout).
    /// </summary>
    public class FullScreenFunction : IFullScreenFunction
    {
        private FullscreenStatus _status = FullscreenStatus.Normal;

        public event EventHandler FullScreenChanged;

        public event EventHandler IsEnabledChanged;

        public FullscreenStatus Status
        {
            get { return _status; }
            private set
            {
                if (_status != value)
                {
                    _status = value;
                    var handler = FullScreenChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Nothing here turns the switch off.
        /// </summary>
        public bool IsEnabled
        {
            get { return true; }
        }

        public bool FullScreen
        {
            get { return Status != FullscreenStatus.Normal; }
            set { SetFullScreen(value); }
        }

        public void SetFullScreen(bool open)
        {
            if (IsEnabled)
            {
                Status = open ? FullscreenStatus.Full : FullscreenStatus.Normal;
            }
        }
    }
}
