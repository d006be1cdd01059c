/*
 * Flags for SetupDi device enumeration; as [Flags] they combine by OR, e.g. DIGCF_PRESENT |
 * DIGCF_DEVICEINTERFACE = 0x12.
 */
using System;

namespace Alsaren.Services.StorageVolumeService.Devices
{
	[Flags]
	public enum DIGCF
	{
		DIGCF_DEFAULT = 0x00000001,  // only valid with DIGCF_DEVICEINTERFACE
		DIGCF_PRESENT = 0x00000002,
		DIGCF_ALLCLASSES = 0x00000004,
		DIGCF_PROFILE = 0x00000008,
		DIGCF_DEVICEINTERFACE = 0x00000010
	}
}
