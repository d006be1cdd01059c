/*
 * A string-named object that raises StateChanged to its listeners.
 */
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base
{
    public interface IFunction : INamedObject<string>
    {
        event EventHandler StateChanged;
    }
}
