using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Defines a visual function.
    /// </summary>
    /// <remarks>
    /// A function can be such as printing or color selection.
    /// </remarks>
    public interface IFunction : INamedObject<string>
    {
        /// <summary>
        /// Occurs when the state of a function is changed.
        /// </summary>
        /// <remarks>
        /// For example, the user changes the TShow
        /// setting from off to on.
        /// </remarks>
        event EventHandler StateChanged;
    }
}
