/*
 * Named function that turns PWV on or off through one call.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface IPwvFunction:IFunction, INamedObject<string>
    {
        void SwitchPWV(bool on);
    }
}
