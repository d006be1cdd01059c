using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The first start after an update, with the shipped settings: the user's old settings file (Userdefined\
    /// systemsetting\systemsetting.ini) becomes systemsetting2.ini and its key actions are written in the new form.
    /// IDeviceManager is doubled: DeviceManagerImpl needs System.Printing, which Mono lacks.
    /// </summary>
    [Collection("Foundation statics")]
    public class KeyConfigUpgradeTests
    {
        private static string Value(SystemSettingManagerImpl manager, string name)
        {
            return manager.Parameters.GetItem<StringParameter>(name).Value;
        }

        [Fact]
        public void TheOldKeyActionsAreUpgradedOnceAndKeptInTheNewFile()
        {
            using (var shipped = new ShippedStart())
            {
                var old = Path.Combine(shipped.Root, "Userdefined", "systemsetting", "systemsetting.ini");
                Directory.CreateDirectory(Path.GetDirectoryName(old));
                File.WriteAllText(old, "[General]\nSelectedPrinter = \"HP\"\n[Keys]\nStoretoUSB = \"StoreImageToUSB\"\nPrint = \"PrintImageToLocal\"\nFootSwitch = \"Unknown\"\n");
                // Settings are saved where App's device manager finds room.
                shipped.Start(new ServiceRegistration(() => new InterfaceDouble<IDeviceManager>().Object, typeof(IDeviceManager)));

                var next = new SystemSettingManagerImpl();

                Assert.Equal("StoreAction|StoreConfiguration|StoreDestination:1;FileFormat:2;KeepFileOnLocalMachine:False;UploadAfterEndExam:False",
                    Value(next, "StoretoUSB"));
                Assert.Equal("PrintAction|PrinterProviderName:Local|PrintConfiguration|PrinterName:HP;Format:0;NumberOfCopies:1;IsDrawBackground:False",
                    Value(next, "Print"));
                Assert.Equal("DoNothingAction|DoNothingAction", Value(next, "FootSwitch"));
                // The store key reads its upgraded setting as a store to USB.
                var store = Assert.IsType<StoreAction>(ServiceManager.Instance.GetService<IPrintService>().GetPressKeyAction("StoretoUSB"));
                Assert.Equal(StoreDestinationEnum.USB, store.StoreConfiguration.StoreDestination);
                Assert.False(store.StoreConfiguration.KeepFileOnLocalMachine);
            }
        }
    }
}
