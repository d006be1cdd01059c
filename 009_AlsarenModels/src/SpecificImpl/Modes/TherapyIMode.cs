using System;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Modes
{
    /// <summary>
    /// Written from its callers (the CBI sync page and the therapy switch of the touch panel): the contrast
    /// therapy mode of a visual, a flow mode. It starts in the pre-therapy stage; leaving or entering that stage raises
    /// IsPreTherapyIChanged, and therapy runs while the mode is visible after the pre-therapy stage; its firing circle reports its progress.
    /// </summary>
    public class TherapyIMode : FlowMode, ITherapy
    {
        private bool _isPreTherapyI = true;

        public TherapyIMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        public event EventHandler IsPreTherapyIChanged;

        public TherapyCircle Circle { get; } = new TherapyCircle();

        /// <summary>
        /// The therapy page's start/stop: leaves the pre-therapy stage (therapy runs) or goes back to it.
        /// </summary>
        public void SwitchTherapyI()
        {
            IsPreTherapyI = !IsPreTherapyI;
        }

        public bool IsTherapyRunning
        {
            get { return Visible && !IsPreTherapyI; }
        }

        public bool IsPreTherapyI
        {
            get { return _isPreTherapyI; }
            set
            {
                if (_isPreTherapyI == value) return;
                _isPreTherapyI = value;
                var handler = IsPreTherapyIChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }
    }
}
