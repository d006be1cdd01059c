// Written for the build: declared nowhere in the sources. How the CBI perfusion pages draw the analysis region.

namespace Alsaren.Models.SpecificImpl.Modes.CBI
{
    /// <summary>
    /// How the analysis region is drawn (the pages' choice values are these numbers).
    /// </summary>
    public enum DrawingStyle
    {
        None = 0,
        Rect = 1,
        Trace = 2
    }
}
