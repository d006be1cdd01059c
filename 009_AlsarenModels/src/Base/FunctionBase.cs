using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Abstract implementation of function (business logic).
    /// </summary>
    public abstract class FunctionBase : IFunction, INamedObject<string>
    {       
        public event EventHandler StateChanged;

        /// <summary>
        /// The name of function.
        /// </summary>
        /// <remarks>
        /// Function name must be unique within the collection.
        /// </remarks>
        public string Name { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected FunctionBase()
        {
        }

        /// <summary>
        /// Handle the OnStateChanged.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            // Copied to a local so an unsubscribe on another thread between the check and the call
            // cannot leave a null delegate to invoke.
            var handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notify the function is executing the update action that is defined in VisualTransaction.
        /// </summary>
        public virtual void OnVisualTransaction()
        {
        }
    }
}
