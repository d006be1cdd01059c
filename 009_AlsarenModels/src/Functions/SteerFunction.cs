using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Functions
{
    /// <summary>
    /// Written from its callers (the touch panel's PW steer control): the steering of the Doppler beam of a visual, one step a call.
    /// A visual lists it under the name "SteerFunction"; each change of its state raises StateChanged.
    /// </summary>
    public class SteerFunction : FunctionBase
    {
        public SteerFunction(IVisual visual)
        {
            Name = "SteerFunction";
            Visual = visual;
            IsEnabled = true;
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Whether the visual's probe and application offer it.
        /// </summary>
        public bool IsEnabled { get; set; }

        private int _steerAngleIndex;

        public int SteerAngleIndex
        {
            get { return _steerAngleIndex; }
            set
            {
                if (Equals(_steerAngleIndex, value)) return;
                _steerAngleIndex = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Steers the beam by the given number of steps.
        /// </summary>
        public void Steer(int step)
        {
            SteerAngleIndex += step;
        }
    }
}
