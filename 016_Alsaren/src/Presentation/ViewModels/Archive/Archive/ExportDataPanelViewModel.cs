/*
 * Drives the export panel for a set of selected patients. It watches the shared selection so the
 * panel status refreshes whenever patients are added or removed, reports whether anything is
 * selected, and opens the matching transfer window for the chosen media. Each store request wraps
 * the media, usage and description in an ExportMediaModel, pairs it with the selection in a
 * DataTransferContext, and passes a media-specific transfer view model to the archive service.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class ExportDataPanelViewModel : StorageEnhancedPanelViewModel
    {
        private readonly ReadOnlyObservableCollection<PatientInfoProxy> _selectedPatients;

        /// <summary>
        /// A null selection is accepted: no handler is attached, and IsExportItemsSelected then
        /// reports false.
        /// </summary>
        public ExportDataPanelViewModel(ReadOnlyObservableCollection<PatientInfoProxy> selectedPatients)
        {
            // The cast is needed because ReadOnlyObservableCollection exposes CollectionChanged
            // publicly only through INotifyCollectionChanged.
            if (selectedPatients != null)
            {
                ((INotifyCollectionChanged)selectedPatients).CollectionChanged += OnPatientsCollectionChanged;
            }

            _selectedPatients = selectedPatients;           
        }

        private void OnPatientsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateStatus();
        }

        protected override void OpenMoreOptionsWindow(object obj)
        {            
            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
            archiveService.ShowView("MoreExportOptionWindow", this);
        }

        protected override bool IsExportItemsSelected()
        {
            return _selectedPatients != null && _selectedPatients.Count > 0;
        }      

        protected override void OpenStoreWindow(ExportMedia media, ExportMediaUsage usage, string windowDescription)
        {
            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();

            var model = new ExportMediaModel(media, usage, windowDescription);
            var context = new DataTransferContext(model, _selectedPatients);
            // vCloud opens the RdServer transfer view model, and every case uses the same
            // DataTransferWindow view; a media value with no case opens nothing.
            switch (media)            
            {
                case ExportMedia.Usb: archiveService.ShowView("DataTransferWindow", new UsbDataTransferViewModel(context)); break;
                case ExportMedia.Dvd: archiveService.ShowView("DataTransferWindow", new DvdDataTransferViewModel(context)); break;
                case ExportMedia.SharedFileServer: archiveService.ShowView("DataTransferWindow", new FileServerDataTransferViewModel(context)); break;
                case ExportMedia.DcmServer: archiveService.ShowView("DataTransferWindow", new DcmServerDataTransferViewModel(context)); break;
                case ExportMedia.vCloud: archiveService.ShowView("DataTransferWindow", new RdServerDataTransferViewModel(context)); break;
                case ExportMedia.FtpServer: archiveService.ShowView("DataTransferWindow", new FtpServerDataTransferViewModel(context)); break;
            }
        }
    }
}
