using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures.NeedleEnhance
{
    /// <summary>
    /// Written from its callers (the touch panel's needle enhance switch): the needle enhancement of a live visual, on while IsOpen.
    /// A visual lists it under the name FunctionIds.LiveNeedleEnhanceFunction ("NeedleEnhance"); each change of its state raises StateChanged.
    /// </summary>
    public class NeedleEnhanceFunction : FunctionBase, IFunctionTurnOn
    {
        public NeedleEnhanceFunction(IVisual visual)
        {
            Name = FunctionIds.LiveNeedleEnhanceFunction;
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
