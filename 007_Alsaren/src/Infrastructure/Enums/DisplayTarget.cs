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

        // The further targets the scan image controls, results and adorners name.
        AutoMeasurement,
        B,
        Bottom,
        Composite,
        ImageContainer,
        Main,
        ScreenShot,
        Top,
        VolumeArea,

    }
    // ReSharper restore InconsistentNaming
}
