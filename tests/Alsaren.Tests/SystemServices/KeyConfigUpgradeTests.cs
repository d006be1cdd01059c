using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The first start after an update: the user's old settings file (Userdefined\systemsetting\
    /// systemsetting.ini) becomes systemsetting2.ini and its key actions are written in the new form.
    /// </summary>
    [Collection("Foundation statics")]
    public class KeyConfigUpgradeTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings().Set("PathManager", "UserdefinedFolder", "Userdefined");
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public KeyConfigUpgradeTests()
        {
            // The workstation runs in a named culture (the system settings set its date format).
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            ServiceManager.AssignRootPath(Path.Combine(_settings.Root, "bin"));
            // Settings are saved where the device manager finds room.
            _settings.Services.RegisterService(typeof(IDeviceManager), new InterfaceDouble<IDeviceManager>().Object);
            Directory.CreateDirectory(ServiceManager.UserDefinedPath);
            _settings.Write(Path.Combine("etc", "systemsetting", "systemsetting.tbl"),
                "[General]\nLanguage = [\"English\"]\nDateformat = [\"yyyy-MM-dd\"]\nSelectedPrinter = string\n[Keys]\nStoretoUSB = string\nPrint = string\nFootSwitch = string\nIncludingPatientInfoOnSnapshot = boolean\nAlwaysStoreSingleFrameImage = boolean\n");
            _settings.Write(Path.Combine("etc", "systemsetting", "systemsetting.ini"),
                "[General]\nLanguage = \"English\"\nDateformat = \"yyyy-MM-dd\"\nSelectedPrinter = \"\"\n[Keys]\nStoretoUSB = \"\"\nPrint = \"\"\nFootSwitch = \"\"\nIncludingPatientInfoOnSnapshot = False\nAlwaysStoreSingleFrameImage = False\n");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            _settings.Dispose();
        }

        private static string Value(SystemSettingManagerImpl manager, string name)
        {
            return manager.Parameters.GetItem<StringParameter>(name).Value;
        }

        [Fact]
        public void TheOldKeyActionsAreUpgradedOnceAndKeptInTheNewFile()
        {
            _settings.Write(Path.Combine("bin", "Userdefined", "systemsetting", "systemsetting.ini"),
                "[General]\nSelectedPrinter = \"HP\"\n[Keys]\nStoretoUSB = \"StoreImageToUSB\"\nPrint = \"PrintImageToLocal\"\nFootSwitch = \"Unknown\"\n");

            new SystemSettingManagerImpl();
            var next = new SystemSettingManagerImpl();

            Assert.Equal("StoreAction|StoreConfiguration|StoreDestination:1;FileFormat:2;KeepFileOnLocalMachine:False;UploadAfterEndExam:False",
                Value(next, "StoretoUSB"));
            Assert.Equal("PrintAction|PrinterProviderName:Local|PrintConfiguration|PrinterName:HP;Format:0;NumberOfCopies:1;IsDrawBackground:False",
                Value(next, "Print"));
            Assert.Equal("DoNothingAction|DoNothingAction", Value(next, "FootSwitch"));
            // The store key reads its upgraded setting as a store to USB.
            _settings.Services.RegisterService(typeof(ISystemSettingManager), next);
            var store = Assert.IsType<StoreAction>(new PrintServiceImpl().GetPressKeyAction("StoretoUSB"));
            Assert.Equal(StoreDestinationEnum.USB, store.StoreConfiguration.StoreDestination);
            Assert.False(store.StoreConfiguration.KeepFileOnLocalMachine);
        }
    }
}
