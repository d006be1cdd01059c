using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Presentation.ViewModels.Archive.Archive;
using Alsaren.Presentation.ViewModels.StatusInfoModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The archive's export panel over the workstation's start: a medium's button opens the data transfer window of
    /// that medium for the patients selected in the archive, once the medium is ready (here a disc in the recorder
    /// and a file server folder; no USB drive; the shipped settings enable no DICOM server).
    /// IDeviceManager is doubled: its implementation needs WPF's printing (System.Printing's PageOrientation).
    /// IArchiveService is doubled: its ShowView opens the window through the UI service, which needs
    /// PresentationFramework (Mono aborts making even a proxy of it).
    /// A running export's question, shown in the status bar's export list, passes the user's answer on to the export.
    /// </summary>
    [Collection("Foundation statics")]
    public class ArchiveExportTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();
        private readonly List<Tuple<string, object>> _shown = new List<Tuple<string, object>>();
        private readonly ExportDataPanelViewModel _panel;

        public ArchiveExportTests()
        {
            _shipped.Start(new ServiceRegistration(() => new InterfaceDouble<IDeviceManager>()
                .Answer("IsDvdRecorderReady", true).Answer("ServerPath", Path.GetTempPath())
                .Answer("RetrieveStorageVolumes", new NotificationList<DriveInfo>()).Object, typeof(IDeviceManager)));
            ServiceManager.Instance.RegisterService(typeof(IArchiveService), new InterfaceDouble<IArchiveService>()
                .Answer("ShowView", args => { _shown.Add(Tuple.Create((string)args[0], args[1])); return null; }).Object);
            var selected = new ObservableCollection<PatientInfoProxy> { new PatientInfoProxy(Guid.NewGuid(), 2048) };
            _panel = new ExportDataPanelViewModel(new ReadOnlyObservableCollection<PatientInfoProxy>(selected));
            _panel.OnActive();
        }

        public void Dispose() => _shipped.Dispose();

        [Fact]
        public void OnlyAReadyMediumOpensItsOwnTransferWindow()
        {
            Assert.True(((System.Windows.Input.ICommand)_panel.StoreToDvd).CanExecute(null));
            Assert.False(((System.Windows.Input.ICommand)_panel.StoreToUsb).CanExecute(null));
            Assert.False(((System.Windows.Input.ICommand)_panel.StoreToDicomServer).CanExecute(null));

            _panel.StoreToDvd.Execute(null);
            _panel.StoreToFileServer.Execute(null);

            Assert.All(_shown, x => Assert.Equal("DataTransferWindow", x.Item1));
            Assert.IsType<DvdDataTransferViewModel>(_shown[0].Item2);
            Assert.IsType<FileServerDataTransferViewModel>(_shown[1].Item2);
        }

        [Fact]
        public void ABackupShowsItsExportFormatsAndAnImageSaveDoesNot()
        {
            _panel.StoreToDvd.Execute(null);
            _panel.SaveImagesToDvd.Execute(null);

            var backup = (DataTransferViewModel)_shown[0].Item2;
            var imagesOnly = (DataTransferViewModel)_shown[1].Item2;
            Assert.True(backup.ShowExportFormat);
            Assert.Equal(new[] { "VRD", "DICOM" }, new[] { backup.VrdFormat.Name, backup.DicomFormat.Name });
            Assert.False(imagesOnly.ShowExportFormat);
        }

        [Fact]
        public void ASavedOrderWithANameNoLongerKnownKeepsEveryButtonOnce()
        {
            // the order a user saved on leaving the panel, with a button name this version no longer has
            Directory.CreateDirectory(ServiceManager.UserDefinedPath);
            File.WriteAllText(Path.Combine(ServiceManager.UserDefinedPath, "ExportMedias.ini"),
                "[MediasSetting]\r\nMedias = BackupToDvd;BackupToCloud;BackupToFileServer\r\n");

            try
            {
                var panel = new ExportDataPanelViewModel(new ReadOnlyObservableCollection<PatientInfoProxy>(new ObservableCollection<PatientInfoProxy>()));

                Assert.Same(panel.StoreToDvd, panel.Commands[0]);
                Assert.Equal(9, panel.Commands.Distinct().Count());
            }
            finally
            {
                // the user folder is shared by the test run, and other panels read the order from it
                File.Delete(Path.Combine(ServiceManager.UserDefinedPath, "ExportMedias.ini"));
            }
        }

        [Fact]
        public void AnExportsYesNoCancelQuestionPassesACancelAnswerOnToTheJob()
        {
            var status = new ExportStatus("Export", s => { });
            var item = new ExportItemViewModel(status);
            var asked = new ManualResetEvent(false);
            status.QueryInput += (s, e) => asked.Set();
            // the export's thread asks and waits for the user's answer
            var answer = Task.Run(() => status.AskInput("Export", "Replace the files?", WizardButtonEnum.Yes | WizardButtonEnum.No | WizardButtonEnum.Cancel));
            Assert.True(asked.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.Equal(MessageBoxButtonEnum.YesNoCancel, item.PromptMessage.Button);

            item.Continue(MessageBoxResultExtend.Cancel);

            Assert.True(answer.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(WizardButtonEnum.Cancel, answer.Result);
        }
    }
}
