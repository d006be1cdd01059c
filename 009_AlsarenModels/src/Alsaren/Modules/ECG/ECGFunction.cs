using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.ECG
{
    /// <summary>
    /// Written from its callers (the touch panel's ECG switch and trace page): the ECG trace of a visual, opened and closed by IsOpen; its trace is shown in ECGMode.
    /// A visual lists it under the name "ECGFunction"; each change of its state raises StateChanged.
    /// </summary>
    public class ECGFunction : FunctionBase, IFunctionTurnOn
    {
        public ECGFunction(IVisual visual)
        {
            Name = FunctionIds.ECGFunction;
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

        /// <summary>
        /// The ECG trace mode of the visual, once the visual has one.
        /// </summary>
        public Alsaren.Modules.ECG.Modes.ECGMode ECGMode { get; set; }
    }
}
