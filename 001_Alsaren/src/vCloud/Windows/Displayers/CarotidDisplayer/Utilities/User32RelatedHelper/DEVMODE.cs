/*
 * Field order and sizes follow the Win32 DEVMODE so sequential marshaling lines each field up with
 * native memory. The Ansi charset makes both 32-character names single-byte buffers.
 */
using System.Runtime.InteropServices;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.User32RelatedHelper
{
    /// <summary>
    /// The display settings EnumDisplaySettings reads and ChangeDisplaySettings applies (the Win32 DEVMODE layout).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        /// <summary>
        /// ByValTStr with SizeConst 32 places a fixed 32-character buffer inline, not a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        /// <summary>
        /// Callers set dmSize to this struct's marshaled size before the call, so Windows knows
        /// which layout it got.
        /// </summary>
        public short dmSize;
        public short dmDriverExtra;
        /// <summary>
        /// Bit flags telling which of the later fields hold valid values.
        /// </summary>
        public int dmFields;
        /// <summary>
        /// These four fields take the place of the printer fields of the native union; only the
        /// display view is kept.
        /// </summary>
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }
}
