/*
 * Event data carrying a single parameter; the constructor throws on null, so handlers can use
 * Parameter directly and it cannot change afterwards.
 */
using System;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base
{
    public class ParameterEventArgs : EventArgs
    {
        private readonly ParameterBase _parameter;

        public ParameterBase Parameter
        {
            get { return _parameter; }
        }

        public ParameterEventArgs(ParameterBase parameter)
        {
            if (parameter == null) throw new ArgumentNullException("parameter");
            _parameter = parameter;
        }
    }
}
