/*
 * Named function with a read-only enable flag and a settable running flag.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface IFunctionAware : IFunction, INamedObject<string>
    {
        bool IsEnabled { get; }

        bool IsRunning { get; set; }
    }
}
