using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures
{
    /// <summary>
    /// Written from its callers (the touch panel's simultaneous display switch): the tissue and flow images of a visual shown side by side while Running; Enabled offers it.
    /// A visual lists it under the name "B+CF simultaneously"; each change of its state raises StateChanged.
    /// </summary>
    public class SimultaneousTFViewer : FunctionBase
    {
        public SimultaneousTFViewer(IVisual visual)
        {
            Name = "B+CF simultaneously";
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

        public bool Enabled
        {
            get { return IsEnabled; }
            set
            {
                if (IsEnabled == value) return;
                IsEnabled = value;
                OnStateChanged();
            }
        }
    }
}
