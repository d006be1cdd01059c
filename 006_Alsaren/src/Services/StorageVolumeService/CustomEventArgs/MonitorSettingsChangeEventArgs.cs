/*
 * Event data naming the MonitorInfo whose settings changed; the constructor sets it once and it is
 * read-only afterwards.
 */
using System;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Services.StorageVolumeService.CustomEventArgs
{
    public class MonitorSettingsChangeEventArgs : EventArgs
	{
		public MonitorInfo Monitor { get; private set; }

		public MonitorSettingsChangeEventArgs(MonitorInfo monitor)
		{
			this.Monitor = monitor;
		}
	}
}
