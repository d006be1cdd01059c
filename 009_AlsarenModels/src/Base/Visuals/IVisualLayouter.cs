/*
 * Contract for a layouter that can force the next region upload and holds a settable time-slave
 * visual.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface IVisualLayouter
    {
        void SetFlagOfForceUploadRegion();

        IVisual TimeSlave { get; set; }
    }
}
