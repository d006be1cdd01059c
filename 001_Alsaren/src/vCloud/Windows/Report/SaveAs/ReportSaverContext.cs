using System.Windows.Documents;

namespace vCloud.Windows.Report.SaveAs
{
    /// <summary>
    /// Written from its caller (ReportEditorWindow.OnSaveAs): picks the saver of the export format
    /// and saves the generated report with it.
    /// </summary>
    public class ReportSaverContext
    {
        public static ReportSaverContext Instance { get; } = new ReportSaverContext();

        public void ExecuteSave(FormatEnum format, FixedDocumentSequence xpsDocument, string destinationFilePath, string sourceFilePath)
        {
            SaveAsFormat saver = format == FormatEnum.Pdf ? new SaveReportAsPdf() : new SaveReportAsImage();
            saver.XpsDocument = xpsDocument;
            saver.DestinationFilePath = destinationFilePath;
            saver.SourceFilePath = sourceFilePath;
            saver.Save();
        }
    }
}
