namespace Alsaren.Services.StorageVolumeService.Enums
{
	public enum AlsarenSensorTypeEnum
	{
		Voltage,
		Clock,
		Temperature,
		Fan,
	}
}
