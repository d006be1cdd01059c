using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// NgsOnChanged fires on changes to IsNgsOn, which is only true while the function is active
    /// and supported.
    /// </summary>
    public interface INgsFunctionBase : IFunction, INamedObject<string>
    {
        /// <summary>
        /// trigges if ngs changed
        /// </summary>
        event EventHandler NgsOnChanged;

        /// <summary>
        /// <para>is ngs on, effective only when active and supported</para>
        /// </summary>
        bool IsNgsOn { get; }
    }
}
