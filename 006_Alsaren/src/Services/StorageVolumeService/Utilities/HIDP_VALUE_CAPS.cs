using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	/// <summary>
	/// One value capability of a HID report, as HidP_GetValueCaps fills it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct HIDP_VALUE_CAPS
	{
		public short UsagePage;
		public byte ReportID;
		[MarshalAs(UnmanagedType.I1)] public bool IsAlias;
		public short BitField;
		public short LinkCollection;
		public short LinkUsage;
		public short LinkUsagePage;
		[MarshalAs(UnmanagedType.I1)] public bool IsRange;
		[MarshalAs(UnmanagedType.I1)] public bool IsStringRange;
		[MarshalAs(UnmanagedType.I1)] public bool IsDesignatorRange;
		[MarshalAs(UnmanagedType.I1)] public bool IsAbsolute;
		[MarshalAs(UnmanagedType.I1)] public bool HasNull;
		public byte Reserved;
		public short BitSize;
		public short ReportCount;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public short[] Reserved2;
		public int UnitsExp;
		public int Units;
		public int LogicalMin;
		public int LogicalMax;
		public int PhysicalMin;
		public int PhysicalMax;
		public Range RangeOrNotRange;
	}

	/// <summary>
	/// The usage range (or, for a single usage, the usage in UsageMin) of a HID capability.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Range
	{
		public short UsageMin;
		public short UsageMax;
		public short StringMin;
		public short StringMax;
		public short DesignatorMin;
		public short DesignatorMax;
		public short DataIndexMin;
		public short DataIndexMax;
	}

}
