/*
 * Describes a disposable sensor with a type, a name, a nullable value with nullable minimum and
 * maximum, an availability flag and a Refresh call.
 */
using System;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Devices.Sensor
{
	public interface ISensor : IDisposable
	{
		AlsarenSensorTypeEnum AlsarenSensorType { get;	}

		string Name { get; }

		float? Value { get; }

		float? Min { get; }

		float? Max { get; }

		bool IsAvailible { get; }

		void Refresh();
	}
}
