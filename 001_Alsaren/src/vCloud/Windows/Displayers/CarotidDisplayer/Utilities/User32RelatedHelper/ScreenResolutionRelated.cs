namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.User32RelatedHelper
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using Alsaren.IUS.Common.Log;

    /// <summary>
    /// Reads the primary screen's size and, when allowed, asks Windows to switch it to 1920×1080.
    /// Other screens are never touched.
    /// </summary>
    public class ScreenResolutionRelated
    {
        /// <summary>
        /// Validates the current scrren resolution is 1080p, if not change it to 1080p. Now only try change the primay screen.
        /// </summary>
        /// <param name="changeResolution">indicate if you want to change the resolution if it is not 1080P.</param>
        public static void Validate1080PResolutin(bool changeResolution = true)
        {
            // get the primary screen.
            var scrren = Screen.PrimaryScreen;
            int heightPixel = scrren.Bounds.Height;
            int widthPixel = scrren.Bounds.Width;
            // The size is logged as height first, then width.
            Logger.WriteLineInfo($"{heightPixel},{widthPixel}");
            // When changeResolution is false, this only logs the size and never changes anything.
            if (!changeResolution)
            {
                return;
            }

            // Both dimensions must match exactly; any other size, including 1080×1920 rotated,
            // triggers a change.
            if (heightPixel != 1080 || widthPixel != 1920)
            {
                Logger.WriteLineInfo("Resolution incorrect, change it to 1080P");
                ChangeResolution(1920, 1080);
            }
        }

        /// <summary>
        /// Switches the primary display to the given size, keeping the other current settings read
        /// back from the driver. Every outcome ends with a log line and nothing is thrown.
        /// </summary>
        private static void ChangeResolution(int width, int height)
        {
            DEVMODE dm = default(DEVMODE);
            // Gives the fixed 32-character name fields a value before the struct is sized and
            // marshalled.
            dm.dmDeviceName = new string(new char[32]);
            dm.dmFormName = new string(new char[32]);

            // dmSize must hold the managed struct's marshalled size so the driver knows which
            // fields are present. It is set after the name fields so the sizing sees the final
            // struct.
            dm.dmSize = (short)Marshal.SizeOf(dm);
            // A zero return means the current mode could not be read; the method then does nothing
            // and logs nothing.
            if (NativeMethods.EnumDisplaySettings(null, NativeMethods.ENUM_CURRENT_SETTINGS, ref dm) != 0)
            {
                dm.dmPelsWidth = width;
                dm.dmPelsHeight = height;
                // CDS_TEST only checks whether the mode can be set without applying it. Only
                // DISP_CHANGE_FAILED stops here; other failure codes fall through to the real
                // change.
                var ret = NativeMethods.ChangeDisplaySettings(ref dm, NativeMethods.CDS_TEST);
                if (ret == NativeMethods.DISP_CHANGE_FAILED)
                {
                    Logger.WriteLineInfo("Resolution changed failed, reason:DISP_CHANGE_FAILED");
                    return;
                }

                // CDS_UPDATEREGISTRY applies the mode now and also saves it, so it stays after the
                // next sign-in.
                ret = NativeMethods.ChangeDisplaySettings(ref dm, NativeMethods.CDS_UPDATEREGISTRY);
                switch (ret)
                {
                    // The new mode is saved but will only take effect after a restart, so it is
                    // logged as a failure.
                    case NativeMethods.DISP_CHANGE_RESTART:
                        Logger.WriteLineInfo("Resolution changed failed, DISP_CHANGE_RESTART");
                        return;

                    case NativeMethods.DISP_CHANGE_SUCCESSFUL:
                        Logger.WriteLineInfo($"Resolution change success with {width},{height}");
                        return;

                    default:
                        Logger.WriteLineInfo("Resolution changed failed, reason, none");
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Win32 display constants and user32 entry points used by ScreenResolutionRelated.
    /// </summary>
    public class NativeMethods
    {
        /// <summary>
        /// Retrieves the current display mode of the display device.
        /// </summary>
        public const int ENUM_CURRENT_SETTINGS = -1;
        /// <summary>
        /// The DEVMODE members to use.
        /// </summary>
        public const int CDS_UPDATEREGISTRY = 0x01;
        /// <summary>
        /// Computes the graphics mode change without actually doing the change.
        /// </summary>
        public const int CDS_TEST = 0x02;
        /// <summary>
        /// Specifies that the return value is the result of a DISP_CHANGE_ constant.
        /// </summary>
        public const int DISP_CHANGE_SUCCESSFUL = 0;
        /// <summary>
        /// Specifies that the system must be rebooted to use the display.
        /// </summary>
        public const int DISP_CHANGE_RESTART = 1;
        /// <summary>
        /// Specifies that the display does not support the operation.
        /// </summary>
        public const int DISP_CHANGE_FAILED = -1;

        /// <summary>
        /// 0° orientation.
        /// </summary>
        public const int DMDO_DEFAULT = 0;
        /// <summary>
        /// 90° orientation.
        /// </summary>
        public const int DMDO_90 = 1;
        /// <summary>
        /// 180° orientation.
        /// </summary>
        public const int DMDO_180 = 2;
        /// <summary>
        /// 270° orientation.
        /// </summary>
        public const int DMDO_270 = 3;

        /// <summary>
        /// A null deviceName targets the display device the calling thread runs on.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
        [DllImport("user32.dll")]
        public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);
    }

}
