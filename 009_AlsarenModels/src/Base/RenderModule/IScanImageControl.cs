/*
 * Read-only flag for whether the scan image shows its auxiliary line.
 */
namespace Alsaren.Models.Base.RenderModule
{
    public interface IScanImageControl
    {
        bool ShowAuxiliaryLine { get; }
    }
}
