namespace Alsaren.Infrastructure.Enums
{
    // ReSharper disable InconsistentNaming
    public enum DisplayTarget
    {
        /// <summary>
        /// Identifies the screen that output is meant for.
        /// </summary>
        DeviceIndependent,

        MainMonitor,

        TouchScreen,

        ExtendVideoOutput,

        // Where a scan image is shown (ScanImageControlBase.DisplayTarget): the B image, a composite, a 4D volume area,
        // the image container, the auto-measure result, the main area, the top and bottom of a dual view, a screenshot.
        B,
        Composite,
        VolumeArea,
        ImageContainer,
        AutoMeasurement,
        Main,
        Top,
        Bottom,
        ScreenShot,
    }
    // ReSharper restore InconsistentNaming
}
