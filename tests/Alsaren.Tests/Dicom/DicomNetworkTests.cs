using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Dicom.Network.Scu.MPPS;
using Alsaren.Models.Dicom.Storage;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Dicom
{
    /// <summary>
    /// The DICOM service against dcmtk's own SCPs on loopback ports: echo and a stored picture sent
    /// to storescp, over the shipped settings and the services the
    /// start makes (not the whole start: under Mono it leaves a measure feature unloadable, which
    /// fails the measure tests that run after this class). The service is made as in
    /// DicomServiceTests (its constructor stops at the upload queue under Mono, and App, not the
    /// start, registers it); the settings its PostInitialize would fetch are handed to it. (Its
    /// worklist request first clears the list through Dispatcher.Invoke(Action), which Mono's
    /// WindowsBase lacks, so the query is never sent here.) The main monitor's snapshot is doubled: MainMonitorSnapshot
    /// renders the WPF main monitor (PresentationFramework).
    /// </summary>
    [Collection("Foundation statics")]
    public class DicomNetworkTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();
        private readonly DicomServiceImpl _service = (DicomServiceImpl)FormatterServices.GetUninitializedObject(typeof(DicomServiceImpl));

        public DicomNetworkTests()
        {
            Assert.Throws<TargetInvocationException>(() => typeof(DicomServiceImpl).GetConstructor(Type.EmptyTypes).Invoke(_service, null));
            Use("_localTitleParameter", "WORKSTATION");
            _settings.Services.RegisterService(typeof(IRunningExam), new RunningExamImpl());
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void TheStorageScpAnswersTheEchoAndAWrongPortDoesNot()
        {
            using (var scp = new Scp("storescp", "-od", _settings.Root))
            {
                // As typed in the settings' DICOM page.
                var settings = new SystemSettingManagerImpl();
                _settings.Services.RegisterService(typeof(ISystemSettingManager), settings);
                var parameters = settings.Parameters;
                ((StringParameter)parameters["DICOMLocalTitle"]).Value = "WORKSTATION";
                ((StringParameter)parameters["DICOMStorageSCPTitle"]).Value = "PACS";
                ((StringParameter)parameters["DICOMStorageSCPAddress"]).Value = "127.0.0.1";
                ((StringParameter)parameters["DICOMStorageSCPPort"]).Value = scp.Port.ToString();

                Assert.True(_service.TestStorageScp(true));

                ((StringParameter)parameters["DICOMStorageSCPPort"]).Value = Scp.FreePort().ToString();
                Assert.False(_service.TestStorageScp(true));
            }
        }

        [Fact]
        public void AStoredPictureArrivesAtTheStorageScpAsADicomFile()
        {
            var received = Path.Combine(_settings.Root, "received");
            Directory.CreateDirectory(received);
            var picture = Path.Combine(_settings.Root, "image.dcm");
            // The main monitor's picture (WPF's, here two pixels).
            var storage = new SnapshotImageStorage();
            storage.CaptureSource = new InterfaceDouble<ISnapshotSource>().Answer("TakeSnapshot", new InterfaceDouble<IBitmapSource>()
                .Answer("PixelWidth", 2).Answer("PixelHeight", 2).Answer("ToBytes", new byte[16]).Object).Object;
            var patient = new PatientInfo(Guid.NewGuid()) { PatientId = "P001", FamilyName = "Doe", FirstName = "John" };
            // The live visual of the probe manager as the start makes it scans for the running exam's exam.
            var probes = new ProbeManager(ServiceManager.FactoryDefaultPath);
            probes.Initialize();
            var visual = probes.ScanImage.LiveVisual;
            ((IExamExecutor)visual).SetCurrentExam(new Modules.ExamInfoModule.ExamInfo(patient, "Abdomen"));
            ImageTypes.AddType(DicomImageType.Instance);
            using (ImageTypes.CreateCurrentImageTypeSetter("DICOM"))
            {
                storage.StoreImage(visual, picture, null, null, new ExtraCommand());
            }

            using (var scp = new Scp("storescp", "-od", received))
            {
                Use("_storageScpTitleParameter", "PACS");
                Use("_storageScpAddressParameter", "127.0.0.1");
                Use("_storageScpPortParameter", scp.Port.ToString());

                Assert.True(_service.StoreToScp(picture));
            }

            var bytes = File.ReadAllBytes(Directory.GetFiles(received).Single());
            Assert.Equal("DICM", Encoding.ASCII.GetString(bytes, 128, 4));
            Assert.Contains("Doe^John", Encoding.ASCII.GetString(bytes));
        }

        [Fact]
        public void ACompletedProcedureIsNotCompletedAgainByTheNextClose()
        {
            // The next exam fails the worklist check, so no new item replaces the completed one.
            var completions = 0;
            var item = new InterfaceDouble<IMppsItem>().Answer("Complete", args => { completions++; return null; }).Object;
            typeof(DicomServiceImpl).GetField("_mppsItem", Private).SetValue(_service, item);

            _service.CloseMppsRequest();
            _service.CloseMppsRequest();

            Assert.Equal(1, completions);
        }

        [Fact]
        public void AWorklistNameOfThreePartsKeepsTheGivenNameAsFirstName()
        {
            // The shipped worklist name format, family name first.
            Use("_worklistNameFormat", "FamilyName^FirstName");
            var wlPatient = new Alsaren.Models.Dicom.Network.Scu.Worklist.Patient { PatientId = "P001", PatientName = "Doe^John^Quincy" };

            var patient = (PatientInfo)typeof(DicomServiceImpl).GetMethod("TransferWorkListPatientToPatientInfo", Private).Invoke(_service, new object[] { wlPatient });

            Assert.Equal(new[] { "Doe", "John", "Quincy" }, new[] { patient.FamilyName, patient.FirstName, patient.MiddleName });
        }

        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>Hands the service a setting its PostInitialize would fetch.</summary>
        private void Use(string field, string value)
        {
            typeof(DicomServiceImpl).GetField(field, Private).SetValue(_service, RuntimeParameters.CreateStringParameter(field, value));
        }

        /// <summary>A dcmtk SCP on a free loopback port, ended when disposed.</summary>
        private sealed class Scp : IDisposable
        {
            private readonly Process _process;

            public Scp(string tool, params string[] options)
            {
                Port = FreePort();
                _process = Process.Start(new ProcessStartInfo(tool, string.Join(" ", options) + " " + Port) { UseShellExecute = false });
                for (var tries = 0; tries < 50; tries++)
                {
                    try
                    {
                        using (new TcpClient("127.0.0.1", Port)) return;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                Dispose();
                throw new TimeoutException(tool + " does not listen");
            }

            public int Port { get; }

            public static int FreePort()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit();
                _process.Dispose();
            }
        }
    }
}
