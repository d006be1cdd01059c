/*
 * Adds sweep speed and baseline to tissue scan geometry for time-motion views.
 */
namespace Alsaren.DataManager.CoordinatesTransformation;

public interface ITissueTimeMotionScanCoordinate : ITissueScanCoordinate
{
    float SweepSpeed { get; }

    float Baseline { get; }
}
