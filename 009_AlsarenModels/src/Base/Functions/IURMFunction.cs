/*
 * Named function that exposes its current URM status as read-only.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base.Functions
{
    public interface IURMFunction:IFunction,INamedObject<string>
    {
        UrmStatus UrmStatus { get; }
    }
}
