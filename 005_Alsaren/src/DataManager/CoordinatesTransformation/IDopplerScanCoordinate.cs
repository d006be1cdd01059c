/*
 * Doppler sweep coordinate: a read-only TimeInterval plus sweep speed and baseline, built on
 * IDmCoordinate.
 */
using Alsaren.DataManager.Data;

namespace Alsaren.DataManager.CoordinatesTransformation;

public interface IDopplerScanCoordinate : IDmCoordinate
{
    TimeInterval Interval { get; }

    float SweepSpeed { get; }

    float Baseline { get; }
}
