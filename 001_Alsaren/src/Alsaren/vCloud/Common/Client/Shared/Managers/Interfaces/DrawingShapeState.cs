/*
 * Stages of drawing a shape: start, moving, end, finished.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum DrawingShapeState
    {
        Start,

        Moving,

        End,

        Finished
    }
}
