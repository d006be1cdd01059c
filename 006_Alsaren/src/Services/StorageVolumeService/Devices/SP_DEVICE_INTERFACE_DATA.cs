/*
 * SetupDi device-interface record; cbSize must hold the struct's marshalled size before the struct
 * is passed to native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.Devices
{
	public struct SP_DEVICE_INTERFACE_DATA
	{
		public int cbSize;
		public Guid InterfaceClassGuid;
		public UInt32 Flags;
		public UIntPtr Reserved;
	}
}
