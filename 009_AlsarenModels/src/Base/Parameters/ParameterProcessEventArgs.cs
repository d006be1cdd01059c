/*
 * Carries one processor invocation: the required mode and parameter, the ProcessMode phase, and
 * flags that handlers can set. The defaults are Handled false, UpdateParam true and ProcessMode
 * BeforeOther. The mode's reset loop sets ProcessMode to ResetValues.
 */
using System;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base.Parameters
{
    public class ParameterProcessEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public IMode Mode { get; private set; }
        public ParameterBase Parameter { get; private set; }
        public ProcessMode ProcessMode { get; set; }

        public bool UpdateParam { get; set; }

        public Object Tag { get; set; }

        public ParameterProcessEventArgs(IMode mode, ParameterBase parameter)
        {
            if (mode == null) throw new ArgumentNullException("mode");
            if (parameter == null) throw new ArgumentNullException("parameter");
            
            Mode = mode;
            Parameter = parameter;
            Handled = false;
            UpdateParam = true;
            ProcessMode = ProcessMode.BeforeOther;
        }
    }
}
