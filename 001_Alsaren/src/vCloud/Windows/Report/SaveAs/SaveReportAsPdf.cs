/*
 * Converts a saved XPS report into a PDF at the destination path. The current account's
 * storage-disk setting gives the base folder, and a LocalData\Report folder under it holds a
 * temporary copy of the source. After conversion, the temporary copy and the source XPS are both
 * deleted.
 */
using PdfSharp.Xps;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;

namespace vCloud.Windows.Report.SaveAs
{
    public class SaveReportAsPdf : SaveAsFormat
    {
        public SaveReportAsPdf()
        {
            Format = FormatEnum.Pdf;
        }

        public override void Save()
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            // The folder is the storage disk chosen for the current account, joined with
            // LocalData\Report.
            var dataFloder = Path.Combine(AppManager.Instance.GetManager<ISystemManager>().GetParameter<EnumStorageDiskParametrer>("StorageDisks").GetValue(localDataManager.AccountId), "LocalData", "Report");
            // Takes the text after the last backslash. For C:\Out\Scan.pdf this gives Scan.pdf.
            // With no backslash, LastIndexOf returns -1, so the whole path is used.
            var reportName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
            if (string.IsNullOrEmpty(SourceFilePath) || string.IsNullOrEmpty(DestinationFilePath) || string.IsNullOrEmpty(dataFloder) || string.IsNullOrEmpty(reportName))
                return;
            // Scan.pdf becomes ScanTemp.xps. The replace is case-sensitive, so a name ending in
            // .PDF keeps its extension and gains nothing.
            var xpsPath = Path.Combine(dataFloder, reportName.Replace(".pdf", "Temp.xps"));
            if (File.Exists(SourceFilePath))
            {
                FileHelper.CopyFile(SourceFilePath, xpsPath);
            }
            // The third argument is passed to the PdfSharp XPS converter as is. Conversion reads
            // SourceFilePath itself, not the temporary copy.
            XpsConverter.Convert(SourceFilePath, DestinationFilePath, 0);
            FileHelper.DeleteFile(xpsPath);
            FileHelper.DeleteFile(SourceFilePath);
        }
    }
}
