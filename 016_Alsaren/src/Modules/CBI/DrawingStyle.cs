// Written for the build: declared nowhere in the sources. How the CBI analysis draws its regions on the image; the
// analysis page's choices are, by index, Rect then Trace. (The perfusion imaging pages use their own DrawingStyle,
// Alsaren.Models.SpecificImpl.Modes.CBI, whose values start after None.)
namespace Alsaren.Modules.CBI
{
    public enum DrawingStyle
    {
        Rect,
        Trace
    }
}
