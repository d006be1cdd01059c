using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures
{
    /// <summary>
    /// Written from its callers (the touch panel's TDI switch): tissue Doppler imaging of a visual, opened and closed by IsOpen.
    /// A visual lists it under the name N.TDI; each change of its state raises StateChanged.
    /// </summary>
    public class TDIModeFunction : FunctionBase, IFunctionTurnOn
    {
        public TDIModeFunction(IVisual visual)
        {
            Name = Alsaren.DataManager.Infrastructure.N.TDI;
            Visual = visual;
            IsEnabled = true;
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Whether the visual's probe and application offer it.
        /// </summary>
        public bool IsEnabled { get; set; }

        private bool _isOpen;

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (Equals(_isOpen, value)) return;
                _isOpen = value;
                OnStateChanged();
            }
        }
    }
}
