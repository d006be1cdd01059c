/*
 * Adds no members; AuxiliaryLineLayer looks it up by type among adorners.
 */
namespace Alsaren.Modules.RenderModule
{
    public class ExtendedAuxiliaryLineAdorner : AuxiliaryLineAdorner
    {
    }
}
