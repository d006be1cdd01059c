/*
 * Exposes the hosted IRawImage, which links back through RegisterLayoutHost.
 */
namespace Alsaren.Models.Base
{
    public interface IRawImageContainer
    {
        IRawImage Image { get; }
    }
}
