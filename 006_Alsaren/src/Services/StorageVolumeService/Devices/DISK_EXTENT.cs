/*
 * Sequential layout pads four bytes after the Int32 DiskNumber, so StartingOffset sits at byte 8
 * and the struct is 24 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Devices
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct DISK_EXTENT
		{
			internal Int32 DiskNumber;
			internal Int64 StartingOffset;
			internal Int64 ExtentLength;
		}
}
