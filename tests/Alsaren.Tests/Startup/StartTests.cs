using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.FTP;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Services.InputServices;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using HardKeyboardAdapter;
using Xunit;

namespace Alsaren.Tests.Startup
{
    /// <summary>
    /// The workstation's start without its WPF services: the program in bin\, the data it ships
    /// (etc\Setup, etc\systemsetting, etc\themes) copied beside it. The main monitor's snapshot is doubled:
    /// MainMonitorSnapshot renders the WPF main monitor (PresentationFramework). The USB storer is doubled: ToUsbStorer
    /// hands the store on to the clipboard service, whose ClipboardServiceImpl needs PresentationFramework.
    /// </summary>
    [Collection("Foundation statics")]
    public class StartTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-start-" + Guid.NewGuid().ToString("N"));
        private readonly string _bin;
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public StartTests()
        {
            FoundationSetup.Run();
            // The workstation runs in a named culture (the system settings set its date format).
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            _bin = Path.Combine(_root, "bin");
            Directory.CreateDirectory(_bin);
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc"), Path.Combine(_root, "etc"));
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Directory.Delete(_root, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var directory in Directory.GetDirectories(from))
            {
                Copy(directory, Path.Combine(to, Path.GetFileName(directory)));
            }
        }

        [Fact]
        public void TheStartRegistersEachServiceUnderItsInterfacesFromTheShippedSettings()
        {
            var start = new Bootstrapper(_bin);

            start.Start(Enumerable.Empty<ServiceRegistration>());

            Assert.Equal(_bin, ServiceManager.RootPath);
            var ids = start.Services().SelectMany(x => x.ServiceIds).ToList();
            Assert.All(ids, id => Assert.IsAssignableFrom(id, ServiceManager.Instance.TryGetService(id)));
            Assert.Equal(ids.Count, ids.Distinct().Count());
            // The system settings and their users came from etc\systemsetting.
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            Assert.Equal("English", ServiceManager.Instance.GetService<ISystemSettingValues>().GetParameterValue("Language"));
            Assert.True(settings.UserRepository.IsUserNameValid("admin"));
            // The settings read by GetItem or the indexer (which throw on a missing key) as the
            // services start and the windows open: the FTP service's, the DICOM service's (each key
            // SysSettingParamKeys names but the Test ones it adds itself), the status bar's, the main
            // window's image area's, the settings window's and its pages'.
            new FtpServiceImplBase().PostInitialize();
            var keys = typeof(SysSettingParamKeys).GetFields().Select(x => (string)x.GetValue(null)).Where(x => !x.EndsWith("Test"))
                .Concat(new[] { "Dateformat", "Timeformat", "Hospitalname", "CursorSize", "CursorType", "DREnhance", "DREnhanceLinear",
                    "DREnhanceSector", "License", "Copyright", "DemoMode", "ServerPath", "IsAuthentication", "ServerUser", "ServerPwd" });
            Assert.All(keys, key => Assert.NotNull(settings.Parameters.TryGetItem(key)));
            Assert.IsType<FloatParameter>(settings.Parameters.TryGetItem("BodyPatternSize"));
            // The probe manager holds the machine's probe ports, the first active, and its scan image
            // takes the image area of the 1920 x 1080 main monitor (MainWindowLayout unset).
            Assert.True(ServiceManager.Instance.GetService<IProbeManager>().ProbeSlots[0].IsActive);
            Assert.Equal(new IntSize(1728, 972), ServiceManager.Instance.GetService<IProbeManager>().ScanImage.Size);
            // No dongle here: the licence is refused.
            Assert.False(start.LicenceValid);
            // The store keys have somewhere to store to.
            Assert.NotNull(StorerFactory.GetStorer(StoreDestinationEnum.HDD));
            Assert.NotNull(StorerFactory.GetStorer(StoreDestinationEnum.DICOMImageServer));
        }

        [Fact]
        public void TheStoreToUsbKeyRunsTheKeyActionOfTheShippedSettings()
        {
            var start = new Bootstrapper(_bin);
            start.Start(new[] { new ServiceRegistration(() => new HardkeyboardServiceImpl(), typeof(IHardkeyboardService)) });
            var usb = StorerFactory.GetStorer(StoreDestinationEnum.USB);
            var stored = new StoreRecorder();
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.USB, stored);
            try
            {
                HardkeyboardImpl.Current.ReportKey(Infrastructure.Enums.ManagedParamIds.StoretoUSB, 1);
                HardkeyboardImpl.Current.ReportKey(Infrastructure.Enums.ManagedParamIds.StoretoUSB, 0);
            }
            finally
            {
                StorerFactory.RegisterStorerProvider(StoreDestinationEnum.USB, usb);
            }

            // The shipped "StoreImageToUSB": the image (or the clip's video) to the USB drive.
            Assert.Equal(StoreFileFormat.AviOrImage, Assert.Single(stored.Formats));
        }

        [Fact]
        public void AFrozenImageStoredAsTheStoreKeysPictureIsAPngTheClipFindsAndReplays()
        {
            var start = new Bootstrapper(_bin);
            start.Start(Enumerable.Empty<ServiceRegistration>());
            // The main monitor's picture (WPF's, here two pixels).
            var screen = new InterfaceDouble<IBitmapSource>().Answer("PixelWidth", 2).Answer("PixelHeight", 1)
                .Answer("ToBytes", new byte[] { 0, 0, 255, 255, 255, 0, 0, 255 });
            start.ImageStorage.CaptureSource = new InterfaceDouble<ISnapshotSource>().Answer("TakeSnapshot", screen.Object).Object;
            StoredEventArgs stored = null;
            start.ImageStorage.Stored += (sender, e) => stored = e;
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var clip = new DefaultClipImage();
            var folder = Directory.CreateDirectory(Path.GetDirectoryName(clip.GetImageFilePathPattern())).FullName;
            try
            {
                // As the clipboard stores a frozen image for the shipped store key (its PNG: image type "IMAGE").
                using (ImageTypes.CreateCurrentImageTypeSetter("IMAGE"))
                {
                    clip.ImageType = ImageTypes.CurrentType.Id;
                    clip.StorePrimaryImageData(scanImage, new Dictionary<ReferenceAreaEnum, BaseState> { { ReferenceAreaEnum.A, VisualStates.FreezedSingle } },
                        new ExtraCommand());
                }

                Assert.Null(stored.Exception);
                // The clipboard finds the clip of a Stored event by its data file's path.
                var file = clip.GetVisualDataFilePath(stored.Area, ImageTypes.GetType(clip.ImageType).FileExtension);
                Assert.Equal(file, stored.FilePath);
                using (var picture = System.Drawing.Image.FromFile(file))
                {
                    Assert.Equal(ImageFormat.Png, picture.RawFormat);
                    Assert.Equal(2, picture.Width);
                }
                scanImage.ReplayClipImages(null, clip.ImageId, new[] { new ReplayFileInfo(stored.Area, file) }, MultiDisplayFormatEnum.Single, stored.Area, true);
                Assert.Equal(file, ((IReplayVisual)scanImage.ActiveVisual).ImageFilePath);
            }
            finally
            {
                foreach (var file in Directory.GetFiles(folder, clip.ImageId + "*"))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void APictureStoredInADualLayoutReplaysInAreaAAsTheActiveVisual()
        {
            var start = new Bootstrapper(_bin);
            start.Start(Enumerable.Empty<ServiceRegistration>());
            var screen = new InterfaceDouble<IBitmapSource>().Answer("PixelWidth", 1).Answer("PixelHeight", 1).Answer("ToBytes", new byte[4]);
            start.ImageStorage.CaptureSource = new InterfaceDouble<ISnapshotSource>().Answer("TakeSnapshot", screen.Object).Object;
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            scanImage.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Dual);
            var clip = new DefaultClipImage { MultiDisplayFormat = (int)MultiDisplayFormatEnum.Dual };
            var folder = Directory.CreateDirectory(Path.GetDirectoryName(clip.GetImageFilePathPattern())).FullName;
            try
            {
                using (ImageTypes.CreateCurrentImageTypeSetter("IMAGE"))
                {
                    clip.ImageType = ImageTypes.CurrentType.Id;
                    clip.StorePrimaryImageData(scanImage, new Dictionary<ReferenceAreaEnum, BaseState> { { ReferenceAreaEnum.A, VisualStates.FreezedSingle } },
                        new ExtraCommand());
                }
                // The clipboard replays a clip of active area -1 as DisplayClipImageImpl does: its whole-screen file, single layout, area A.
                var file = Assert.Single(clip.GetAllVisualDataFilePaths(".png"));
                scanImage.ReplayClipImages(null, clip.ImageId, new[] { new ReplayFileInfo(file.Key, file.Value) }, MultiDisplayFormatEnum.Single, ReferenceAreaEnum.A, true);

                var replay = Assert.IsAssignableFrom<IReplayVisual>(scanImage.CurrentVisuals[ReferenceAreaEnum.A]);
                Assert.Same(replay, scanImage.ActiveVisual);
                Assert.Equal(file.Value, replay.ImageFilePath);
            }
            finally
            {
                foreach (var file in Directory.GetFiles(folder, clip.ImageId + "*"))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void ANewExamOfTheRunningExamReachesTheLiveVisualAndTheNextOneOnceItIsClosed()
        {
            new Bootstrapper(_bin).Start(Enumerable.Empty<ServiceRegistration>());
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // The probe ports are polled: the acquisition stand-in's probe is plugged in, so the live visual can scan.
            ((IPostInitialize)probeManager).PostInitialize();
            var runningExam = (RunningExamImpl)ServiceManager.Instance.GetService<IRunningExam>();
            // The running exam's PostInitialize takes the scan image from the probe manager, but it first subscribes
            // to the clipboard service, whose interface Mono cannot load (WPF types in its members).
            typeof(RunningExamImpl).GetField("_scanImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(runningExam, probeManager.ScanImage);
            var liveVisual = probeManager.ScanImage.LiveVisual;
            liveVisual.Freezed = false;
            var patient = new PatientInfo(Guid.NewGuid()) { PatientId = "P-17", FamilyName = "Lind" };
            var examChanges = 0;
            runningExam.CurrentExamChanged += (sender, e) => examChanges++;
            runningExam.CurrentPatient = patient;

            Assert.True(runningExam.EnsureCurrentExamAvailable());
            var first = runningExam.CurrentExam;
            Assert.Same(patient, first.Patient);
            Assert.Equal(new[] { first }, patient.ExamInfos);
            Assert.Same(first, liveVisual.ExamInfo);
            Assert.False(runningExam.EnsureCurrentExamAvailable());

            first.IsClosed = true;

            Assert.True(runningExam.EnsureCurrentExamAvailable());
            var second = runningExam.CurrentExam;
            Assert.NotEqual(first.ExamId, second.ExamId);
            Assert.Equal(2, patient.ExamInfos.Count);
            // The scanning live visual moves on to the new exam.
            Assert.Same(second, liveVisual.ExamInfo);
            Assert.Equal(2, examChanges);
        }

        /// <summary>
        /// The USB drive's side of a store.
        /// </summary>
        private class StoreRecorder : Storer
        {
            public System.Collections.Generic.List<StoreFileFormat> Formats { get; } = new System.Collections.Generic.List<StoreFileFormat>();

            public override void Store(StoreFileFormat format, ExtraCommand extraCommand) => Formats.Add(format);

            public override StoreConfiguration DefaultConfiguration() => null;
        }
    }
}
