/*
 * Extends tissue scan geometry with two values, OrignalRocx and OrignalZeroRadius.
 */
namespace Alsaren.DataManager.CoordinatesTransformation;

public interface IConvexScanCoordinate : ITissueScanCoordinate
{
    double OrignalRocx { get; }

    double OrignalZeroRadius { get; }
}
