using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Measure;
using Alsaren.Tests.Models;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The workstation's shipped system settings (etc/systemsetting) loaded by SystemSettingManagerImpl
    /// and registered as the start does: the program's folder is &lt;root&gt;/bin beside a copy of the
    /// shipped files, in a named culture (the settings set its date format). Dispose gives the thread
    /// its cultures back. IDeviceManager is doubled: DeviceManagerImpl needs System.Printing, which Mono lacks.
    /// </summary>
    internal sealed class ShippedSettings : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public ShippedSettings(ModelSettings settings)
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            foreach (var file in Directory.GetFiles(Path.Combine(MeasureSetup.ShippedEtc, "systemsetting")))
            {
                settings.Write(Path.Combine("etc", "systemsetting", Path.GetFileName(file)), File.ReadAllText(file));
            }
            ServiceManager.AssignRootPath(Directory.CreateDirectory(Path.Combine(settings.Root, "bin")).FullName);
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
