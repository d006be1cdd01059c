using System;

using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base.Parameters
{
    public class ParameterProcessEventArgs : EventArgs
    {
        /// <summary>
        /// Set by event subscriber, means stop bubble or tunnel.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// The Mode been changed.
        /// </summary>
        public IMode Mode { get; private set; }

        public ParameterBase Parameter { get; private set; }
        
        /// <summary>
        /// Describe the tunnel or bubble phase.
        /// </summary>
        public ProcessMode ProcessMode { get; set; }

        /// <summary>
        /// Used to determine whether to update param value.
        /// </summary>
        public bool UpdateParam { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Defaults: not handled, value update allowed, first phase BeforeOther.
        /// </summary>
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
