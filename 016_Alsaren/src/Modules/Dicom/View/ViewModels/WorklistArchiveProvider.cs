/*
 * Defines an archive provider that only sets its display name and numeric id on construction.
 */
using Alsaren.Modules.ArchiveModule;

namespace Alsaren.Modules.Dicom.View.ViewModels {
    class WorklistArchiveProvider:ArchiveProviderBase {

        public WorklistArchiveProvider()
        {
            Name = "Worklist";
            Id = 10;
        }
    }
}
