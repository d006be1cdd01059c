/*
 * Wraps one UploadFileInfo for display, exposing its file name and status and forwarding the
 * item's StatusChanged event as a Status change. The constructor subscribes to that event and
 * Dispose removes the subscription, which releases the item's reference to this view model.
 */
using System;
using System.IO;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.StatusInfoModule.Upload;

namespace Alsaren.Modules.StatusInfoModule.View.ViewModels.Upload
{
    public class UploadFileInfoViewModel:ViewModel ,IDisposable
    {
        public UploadFileInfo UploadFile
        {
            get; private set;
        }

        public string FileName
        {
            // Shows only the last segment of the stored path.
            get { return Path.GetFileName(UploadFile.FilePath); }
        }

        public UploadFileStatus Status
        {
            get { return UploadFile.Status; }
        }

        public UploadFileInfoViewModel(UploadFileInfo uploadFile)
        {
            UploadFile = uploadFile;
            UploadFile.StatusChanged += OnStatusChanged;
        }

        void OnStatusChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(()=>Status);
        }


        public void Dispose()
        {
            UploadFile.StatusChanged -= OnStatusChanged;
        }
    }
}
