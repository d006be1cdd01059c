using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// The interface extends IDisposable, so the owner of an instance is expected to dispose it.
    /// </summary>
    public interface IDeviceManager : IClientManager, IDisposable
    {
        List<VideoDeviceInfo> VideoDevices { get; }
        List<AudioDeviceInfo> AudioDevices { get; }

        void Refresh();
    }
}
