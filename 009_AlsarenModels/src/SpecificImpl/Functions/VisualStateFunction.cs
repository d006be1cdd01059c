using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.Functions
{
    /// <summary>
    /// Written from its callers (the touch panel's duplex switch and TView rules): how a visual shows its modes: tissue with Doppler side by side (duplex) or, with flow, triplex (DuplexOrTriplex), offered while IsDuplexEnabled/IsTriplexEnabled; IsBPaused while the B image is paused for the Doppler.
    /// A visual lists it under the name "VisualStateFunction"; each change of its state raises StateChanged.
    /// </summary>
    public class VisualStateFunction : FunctionBase
    {
        public VisualStateFunction(IVisual visual)
        {
            Name = "VisualStateFunction";
            Visual = visual;
        }

        public IVisual Visual { get; private set; }

        private bool _duplexOrTriplex;

        public bool DuplexOrTriplex
        {
            get { return _duplexOrTriplex; }
            set
            {
                if (Equals(_duplexOrTriplex, value)) return;
                _duplexOrTriplex = value;
                OnStateChanged();
            }
        }

        private bool _isBPaused;

        public bool IsBPaused
        {
            get { return _isBPaused; }
            set
            {
                if (Equals(_isBPaused, value)) return;
                _isBPaused = value;
                OnStateChanged();
            }
        }

        private bool _isDuplexEnabled = true;
        private bool _isTriplexEnabled = true;
        private bool _inTriplex;

        public event EventHandler IsDuplexEnabledChanged;

        public event EventHandler InTriplexChanged;

        public bool IsDuplexEnabled
        {
            get { return _isDuplexEnabled; }
            set
            {
                if (_isDuplexEnabled == value) return;
                _isDuplexEnabled = value;
                RaiseIsDuplexEnabledChanged();
            }
        }

        public bool IsTriplexEnabled
        {
            get { return _isTriplexEnabled; }
            set
            {
                if (_isTriplexEnabled == value) return;
                _isTriplexEnabled = value;
                RaiseIsDuplexEnabledChanged();
            }
        }

        /// <summary>
        /// True while a flow mode works with the Doppler (triplex), false for duplex.
        /// </summary>
        public bool InTriplex
        {
            get { return _inTriplex; }
            set
            {
                if (_inTriplex == value) return;
                _inTriplex = value;
                var handler = InTriplexChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        private void RaiseIsDuplexEnabledChanged()
        {
            var handler = IsDuplexEnabledChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
