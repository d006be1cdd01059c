/*
 * Anything that exposes a read-only IconEnum value as its Icon.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Infrastructure.ViewModels
{
    public interface IIconHost
    {
        IconEnum Icon { get; }
    }
}
