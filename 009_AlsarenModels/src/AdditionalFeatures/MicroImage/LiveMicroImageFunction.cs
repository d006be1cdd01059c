using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures.MicroImage
{
    /// <summary>
    /// Written from its callers (the touch panel's micro imaging switch): the micro imaging of a live visual, run while Running.
    /// A visual lists it under the name "MicroImageFunction"; each change of its state raises StateChanged.
    /// </summary>
    public class LiveMicroImageFunction : FunctionBase
    {
        public LiveMicroImageFunction(IVisual visual)
        {
            Name = "MicroImageFunction";
            Visual = visual;
            IsEnabled = true;
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Whether the visual's probe and application offer it.
        /// </summary>
        public bool IsEnabled { get; set; }

        private bool _running;

        public bool Running
        {
            get { return _running; }
            set
            {
                if (Equals(_running, value)) return;
                _running = value;
                OnStateChanged();
            }
        }
    }
}
