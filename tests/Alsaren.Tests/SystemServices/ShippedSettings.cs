using System;
using System.Globalization;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The workstation's shipped system settings (etc/systemsetting of the copy ModelSettings reads) loaded by
    /// SystemSettingManagerImpl and registered as the start does, in a named culture (the settings set its date
    /// format). Dispose gives the thread its cultures back. IDeviceManager is doubled: DeviceManagerImpl needs
    /// System.Printing, which Mono lacks.
    /// </summary>
    internal sealed class ShippedSettings : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public ShippedSettings(ModelSettings settings)
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            if (!settings.Services.HasRegisted(typeof(IDeviceManager)))
            {
                settings.Services.RegisterService(typeof(IDeviceManager), new InterfaceDouble<IDeviceManager>().Object);
            }
            Manager = new SystemSettingManagerImpl();
            settings.Services.RegisterService(typeof(ISystemSettingManager), Manager);
            settings.Services.RegisterService(typeof(ISystemSettingValues), Manager);
        }

        public SystemSettingManagerImpl Manager { get; }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }
}
