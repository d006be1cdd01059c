/*
 * Mirrors the native HIDP_CAPS layout field by field, so the struct can be filled by HidP_GetCaps.
 */
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	/// <summary>
	/// Capabilities of a HID top-level collection, as HidP_GetCaps fills them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct HIDP_CAPS
	{
		public short Usage;
		public short UsagePage;
		/// <summary>
		/// Report lengths are in bytes and include the report ID byte.
		/// </summary>
		public short InputReportByteLength;
		public short OutputReportByteLength;
		public short FeatureReportByteLength;
		/// <summary>
		/// Exactly 17 reserved shorts keep the count fields after them at their native offsets.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)] public short[] Reserved;
		public short NumberLinkCollectionNodes;
		public short NumberInputButtonCaps;
		public short NumberInputValueCaps;
		public short NumberInputDataIndices;
		public short NumberOutputButtonCaps;
		public short NumberOutputValueCaps;
		public short NumberOutputDataIndices;
		public short NumberFeatureButtonCaps;
		public short NumberFeatureValueCaps;
		public short NumberFeatureDataIndices;
	}
}
