using Alsaren.Infrastructure.Collections;
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Update replaces the measure points, and Reset clears them.
    /// </summary>
    public interface IPwvMeasureGeometry: IAdornerGeometry
    {
        IReadableList<DPoint> Points { get; }

        void Reset();
        void Update(IReadableList<DPoint> points);
    }

    /// <summary>
    /// Each inner list is one vessel trace line, and the outer list holds the left and right lines.
    /// </summary>
    public interface IPwvVesselGeometry : IAdornerGeometry
    {
        //linear line level 1 is the first, inner level 2 are left and right, you can inner level 1 as both case
        IReadableList<IReadableList<DPoint>> TraceLine { get; }

        void Reset();
        void Update(IReadableList<IReadableList<DPoint>> traceLines);
    }

    /// <summary>
    /// Each inner list holds the points of one wave line.
    /// </summary>
    public interface IPwvWaveGeometry: IAdornerGeometry
    {
        //linear line level 1 is the first, inner level 2 is the points of one line
        IReadableList<IReadableList<DPoint>> TraceLine { get; }
        void Reset();
        void Update(IReadableList<IReadableList<DPoint>> traceLine);
    }
}
