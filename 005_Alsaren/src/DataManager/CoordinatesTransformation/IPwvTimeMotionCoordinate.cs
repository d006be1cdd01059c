/*
 * Adds a read-only WaveRange to the tissue time-motion coordinate.
 */
namespace Alsaren.DataManager.CoordinatesTransformation;

public interface IPwvTimeMotionCoordinate : ITissueTimeMotionScanCoordinate
{
    float WaveRange { get; }
}
