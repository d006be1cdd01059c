/*
 * Event data pairing a mode with one of its parameters; both are required and cannot change after
 * construction, so handlers can read them without null checks.
 */
using System;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base
{
    public class ModeParameterEventArgs : EventArgs
    {
        private readonly ParameterBase _parameter;
        private readonly IMode _mode;

        public ParameterBase Parameter
        {
            get { return _parameter; }
        }

        public IMode Mode
        {
            get { return _mode; }
        }

        public ModeParameterEventArgs(IMode mode, ParameterBase parameter)
        {
            // The mode is checked first, so when both are null the exception names mode.
            if (mode == null) throw new ArgumentNullException("mode");
            _mode = mode;
            if (parameter == null) throw new ArgumentNullException("parameter");
            _parameter = parameter;
        }
    }
}
