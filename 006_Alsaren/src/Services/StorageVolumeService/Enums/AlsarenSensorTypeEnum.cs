namespace Alsaren.Services.StorageVolumeService.Enums
{
	public enum AlsarenSensorTypeEnum
	{
		Voltage,
		Clock,
		Temperature,
		Fan,
		// names the About page gives the sensors
		VSENS01typVoltage = Voltage, VSENS02typClock = Clock, VSENS03typTemperature = Temperature, VSENS04typFan = Fan,
	}
}
