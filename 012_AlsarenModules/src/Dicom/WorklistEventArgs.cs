using System;

namespace Alsaren.Modules.Dicom
{
    ///<summary>
    ///work list query done event args
    ///</summary>
    public class WorklistEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception { get; private set; }
        /// <summary>
        /// Initializes a new instance of the class <see cref="WorklistEventArgs"/>.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public WorklistEventArgs(Exception exception = null)
        {
            // A null exception means the worklist query finished without error.
            Exception = exception;
        }

    }
}
