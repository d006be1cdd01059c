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
        private bool _isEnabled = true;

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

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    var handler = IsEnabledChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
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
