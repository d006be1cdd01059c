/*
 * Tissue time-motion coordinate for strain values: a start time, a Min to Max range, its Unit, and
 * the StrainRateParamType it describes.
 */
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.DataManager.CoordinatesTransformation;

public interface IStrainRateTimeMotionCoordinate : ITissueTimeMotionScanCoordinate
{
    float StartTime { get; }

    float Min { get; }

    float Max { get; }

    Unit Unit { get; }

    StrainRateParamType ParamType { get; }
}
