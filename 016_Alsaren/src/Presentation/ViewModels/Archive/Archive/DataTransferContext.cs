/*
 * Bundles the export media model with the read-only patient selection so ExportDataPanelViewModel
 * can hand both to whichever transfer view model it builds.
 */
using System.Collections.ObjectModel;
using Alsaren.Modules.ArchiveModule;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    /// <summary>
    /// Data context for data transfer viewmodels
    /// </summary>
    internal class DataTransferContext
    {
        public ExportMediaModel Media
        {
            get;
            private set;
        }

        public ReadOnlyObservableCollection<PatientInfoProxy> SelectedPatients
        {
            get;
            private set;
        }

        /// <summary>
        /// Both references are stored as given, with no null checks, so SelectedPatients is the
        /// same live selection the panel holds.
        /// </summary>
        public DataTransferContext(ExportMediaModel media, ReadOnlyObservableCollection<PatientInfoProxy> selectedPatients)
        {
            this.Media = media;
            this.SelectedPatients = selectedPatients;
        }
    }
}
