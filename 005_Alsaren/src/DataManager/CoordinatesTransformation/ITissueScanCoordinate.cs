/*
 * Read-only geometry of a tissue scan: depth range, width, flip flags, center, angle, beam
 * position, grid size, origin and maximum vectors, and a zoom flag.
 */
using Alsaren.DataManager.Data;

namespace Alsaren.DataManager.CoordinatesTransformation;

public interface ITissueScanCoordinate : IDmCoordinate
{
    double DepthStart { get; }

    double DepthEnd { get; }

    double Width { get; }

    bool LeftRight { get; }

    bool UpDown { get; }

    double Center { get; }

    // This is angle/width
    double Angle { get; }

    double BeamPosition { get; }

    /// <summary>
    /// Nullable, so a caller has to handle a missing angle array.
    /// </summary>
    double[]? ImageAngles { get; }

    IVector3D GridSize { get; }

    DVector3D Origo { get; }

    DVector3D TrueOrigo { get; }

    DVector3D MaxValues { get; }

    bool IsZoom { get; }
}
