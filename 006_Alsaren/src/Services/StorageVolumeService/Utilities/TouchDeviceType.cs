namespace Alsaren.Services.StorageVolumeService.Utilities
{
	/// <summary>
	/// How a HID touch-screen collection reports: as a touch digitizer or as a mouse.
	/// </summary>
	internal enum TouchDeviceType
	{
		Touch,
		Mouse
	}
}
