using System;
using System.ComponentModel;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// The patient archive: it asks the DICOM service to store files on the DICOM server, and asks
    /// the checkers a medium registered before it saves or exports to that medium.
    /// </summary>
    public interface IArchiveService
    {
        event EventHandler<StoreFilesToDicomServerEventArgs> StoreFilesToDicomServer;

        /// <summary>Raised while patients are imported into the archive.</summary>
        event EventHandler<ProgressChangedEventArgs> ImportProgressChanged;

        /// <summary>The patient exports to USB drives, run one after the other.</summary>
        AsyncExportQueue AsyncUsbExportQueue { get; }

        /// <summary>The checker must answer true before images or videos are saved to the medium.</summary>
        void RegisterCanSaveImageAndVideoChecker(ExportMedia media, Func<bool> checker);

        /// <summary>The checker must answer true before data is exported or converted to the medium.</summary>
        void RegisterCanExportAndConvertChecker(ExportMedia media, Func<bool> checker);

        /// <summary>Opens the archive window of the key with the context as its data.</summary>
        void ShowView(string key, object context);

        /// <summary>Saves the images of the group to the medium.</summary>
        void Save(SaveItemGroup group, StorageMedia media);

        /// <summary>Exports the patients of the group (data and images) to the medium; the metadata names the drive.</summary>
        void ExportPatientsData(SaveItemGroup group, ExportMedia media, IReadableList<ExportImageFormat> formats, bool autoShutdown, object mediaMetadata);

        /// <summary>Saves the snapshots of the patients of the group to the medium.</summary>
        void SaveSnapshots(SaveItemGroup group, ExportMedia media, IReadableList<ExportImageFormat> formats, object mediaMetadata = null);

        /// <summary>True when the primary database changed since the last call.</summary>
        bool CheckPrimaryDatabaseChange();

        /// <summary>The next change of the running patient shows no warning.</summary>
        void SuppressWarningMsgOnChangePatient();

        void BackupPrimaryDatabase(string filePath);

        void RestorePrimaryDatabase(string filePath);

        /// <summary>
        /// Restores a data export's database backup as the export database an import reads; with
        /// verifyOnly the backup is only checked. False when it can't be.
        /// </summary>
        bool RecoverExportDatabase(string backupFilePath, bool verifyOnly);

        /// <summary>
        /// Takes the group's patients or exams from the export database into the archive, their
        /// image files from the folder given; ImportProgressChanged tells each one imported, and 100
        /// at the end.
        /// </summary>
        void Import(SaveItemGroup group, string sourceFolder);
    }
}
