/*
 * Groups the mode, render cache, visual, timestamp and coordinate that are used together. A
 * factory builds such a context from a coordinate-context type and a visual area.
 */
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Render;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public interface IDownloadContext
    {
        IMode Mode { get; }
        IRenderCache Rendering { get; }
        IVisual Visual { get; }
        TimeStamp Time { get; }
        IDmCoordinate Coordinate { get; }
    }

    public interface IPhysicalCoordinateFactory
    {
        IDownloadContext GetContext(CoordinateContextType type, IVisualArea area);
    }
}
