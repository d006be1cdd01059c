using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Dialog exporting the chosen consultations: a sheet alone (OnlyExcel) or a zip with the sheet and
    /// each consultation's images, videos and report PDFs. The window does the writing; the report PDFs
    /// are downloaded here by their storage file token. The images and videos are the ones kept on this
    /// computer, so they are all there once the export starts (DownFinished).
    /// </summary>
    public class ExportConsultationRecordViewModel : ModalPageViewModel, IExportConsultationRecordViewModel
    {
        private readonly Action<bool> _exportEnded;

        private bool _isEnded;

        public ExportConsultationRecordViewModel(List<ConsultationRecord> records, Action<bool> exportEnded = null)
        {
            Records = records;
            _exportEnded = exportEnded;
        }

        public event EventHandler<List<ConsultationRecord>> ExportRequest;

        public event EventHandler DownFinished;

        public event EventHandler<bool> EndExport;

        public List<ConsultationRecord> Records { get; }

        public bool OnlyExcel { get; set; }

        public bool IsExporting { get; set; }

        public bool IsDownFinished { get; set; }

        public void ExportExcel()
        {
            IsBusy = true;
            IsDownFinished = false;
            ExportRequest?.Invoke(this, Records);
            DownFinished?.Invoke(this, EventArgs.Empty);
        }

        public void DownLoadReportPdf(string folder, string reportPreviewPdfToken, string fileName)
        {
            try
            {
                var data = StorageFileHelper.DownloadFile(reportPreviewPdfToken, new TcpCreator(MessageBaseParameter.GetStorageServerPathFromToken(reportPreviewPdfToken)));
                if (data.Length > 0)
                {
                    File.WriteAllBytes(Path.Combine(folder, fileName + ".pdf"), data);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineInfo($"ExportConsultationRecordViewModel DownLoadReportPdf {reportPreviewPdfToken} error:{e}");
            }
        }

        /// <summary>
        /// Tells the opener once whether the export was written.
        /// </summary>
        public void ExportZipEnd(bool succeeded)
        {
            if (_isEnded)
            {
                return;
            }
            _isEnded = true;
            _exportEnded?.Invoke(succeeded);
        }

        public void OnClose()
        {
            IsBusy = false;
            EndExport?.Invoke(this, false);
        }
    }
}
