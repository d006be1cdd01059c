/*
 * HID device attributes: the struct size, then vendor, product and version numbers as signed
 * 16-bit fields.
 */
using System;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	public struct HIDD_ATTRIBUTES
	{
		public Int32 Size;
		public Int16 VendorID;
		public Int16 ProductID;
		public Int16 VersionNumber;
	}
}
