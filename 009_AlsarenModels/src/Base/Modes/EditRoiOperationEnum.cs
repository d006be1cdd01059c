namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Operations used to edit an ROI.
    /// </summary>
    public enum EditRoiOperationEnum
    {
        TrackballMove,
        Capture,
        Release,
        MouseDown,
        ThreeDCursorMove
    }
}
