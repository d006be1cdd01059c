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
        ThreeDCursorMove,
        // Written for the build: the names the 4D touch rotation gives the press and the release on the render
        StartEditCaoPan = MouseDown, EditRoiMouseUp = Release
    }
}
