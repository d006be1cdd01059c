/*
 * Managed layout of HID button capabilities; each bool marshals as a single byte through MarshalAs
 * I1 rather than the default four-byte form.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	public struct HIDP_BUTTON_CAPS
	{
		public ushort UsagePage;
		public byte ReportID;
		[MarshalAs(UnmanagedType.I1)] public bool IsAlias;
		public ushort BitField;
		public ushort LinkCollection;
		public ushort LinkUsage;
		public ushort LinkUsagePage;
		[MarshalAs(UnmanagedType.I1)] public bool IsRange;
		[MarshalAs(UnmanagedType.I1)] public bool IsStringRange;
		[MarshalAs(UnmanagedType.I1)] public bool IsDesignatorRange;
		[MarshalAs(UnmanagedType.I1)] public bool IsAbsolute;

		/// <summary>
		/// Marshals inline as ten uints, 40 bytes, rather than as a pointer to an array.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public uint[] Reserved;
		public Range RangeOrNotRange;
	}
}
