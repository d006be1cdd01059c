using System;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Services.StorageVolumeService.CustomEventArgs
{
    public class MonitorSettingsChangeEventArgs : EventArgs
	{
		public MonitorInfoChangeType ChangeType { get; private set; }

		public MonitorSettingsChangeEventArgs(MonitorInfoChangeType changeType)
		{
			this.ChangeType = changeType;
		}
	}
}
