using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures
{
    /// <summary>
    /// Written from its callers (the touch panel's V-Tissue switch): the V-Tissue imaging of a visual, on while IsVTissueOn; a run ends completed or cancelled.
    /// A visual lists it under the name "VTissue"; each change of its state raises StateChanged.
    /// </summary>
    public class VTissueFunction : FunctionBase
    {
        public VTissueFunction(IVisual visual)
        {
            Name = "VTissue";
            Visual = visual;
            IsEnabled = true;
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Whether the visual's probe and application offer it.
        /// </summary>
        public bool IsEnabled { get; set; }

        private bool _isVTissueOn;

        public bool IsVTissueOn
        {
            get { return _isVTissueOn; }
            set
            {
                if (Equals(_isVTissueOn, value)) return;
                _isVTissueOn = value;
                OnStateChanged();
            }
        }

        public bool IsCompleted { get; set; }

        public bool IsCancelled { get; set; }
    }
}
