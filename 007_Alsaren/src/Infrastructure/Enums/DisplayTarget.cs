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

    }
    // ReSharper restore InconsistentNaming
}
