using System;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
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

        /// <summary>The checker must answer true before images or videos are saved to the medium.</summary>
        void RegisterCanSaveImageAndVideoChecker(ExportMedia media, Func<bool> checker);

        /// <summary>The checker must answer true before data is exported or converted to the medium.</summary>
        void RegisterCanExportAndConvertChecker(ExportMedia media, Func<bool> checker);
    }
}
