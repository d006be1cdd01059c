/*
 * Lays out a report from a template and a report view model as a flow document, then fixes its
 * pagination by writing it to an XPS file and reading it back. GenerateFixedDocument builds the
 * pages from the template's sections and hands them to ConvertFlowDocumentToFixDocument. That
 * method writes the file under the account folder's Temp subfolder and returns the file path
 * together with the loaded document sequence.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using vCloud.Windows.ReportTemplate;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    public class FixedDocumentGenerator
    {
        public static Tuple<string, FixedDocumentSequence> GenerateFixedDocument(ReportTemplateInfo reportTemplateInfo,
            ReportViewModel reportViewModel, string reportFileName)
        {

            // The text column is the page width minus both paddings: 794 - 66 - 66 = 662, so
            // sections sized to ColumnWidth fill the line.
            var flowDocument = new FlowDocument
            {
                ColumnWidth = 662d,
                PageWidth = 794d,
                PageHeight = 1123d,
                PagePadding = new Thickness(66),
                LineHeight = 0.01d // 设置行高，减少行元素（如 ListItem）之间的空白部分
            };

            // Sections are added by ascending Index, not list order. A converter that returns null
            // adds nothing to the document.
            foreach (var sectionInfo in reportTemplateInfo.Sections.OrderBy(s => s.Index))
            {
                var section = ReportSectionConverterRegister.GetConverter(sectionInfo.SectionType).GenerateSection(sectionInfo, reportViewModel, flowDocument.ColumnWidth, reportTemplateInfo);
                if (section != null)
                {
                    flowDocument.Blocks.Add(section);
                }
            }

            return ConvertFlowDocumentToFixDocument(flowDocument, reportFileName);
        }

        private static Tuple<string, FixedDocumentSequence> ConvertFlowDocumentToFixDocument(FlowDocument flowDocument, string reportFileName)
        {
            var tempReportFolderPath =
                Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, "Temp");
            if (!Directory.Exists(tempReportFolderPath))
            {
                Directory.CreateDirectory(tempReportFolderPath);
            }
            var filePath = Path.Combine(tempReportFolderPath, reportFileName);



            // 生成临时 XPS
            var paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
            // Starts empty, so if writing or reading fails the caller still gets the file path
            // with an empty sequence instead of null.
            FixedDocumentSequence fixedSeq = new FixedDocumentSequence();
            try
            {
                //我们要确保文件已经关闭，不能使用using(XpsDocument)，会造成渲染无法同步，导致实时预览功能可能会在极端情况下预览的报告非最新版
                XpsDocument writeXPSDoc = new XpsDocument(filePath, FileAccess.Write);
                XpsDocument.CreateXpsDocumentWriter(writeXPSDoc).Write(paginator);
                // The writer's package must be closed before the same path is opened for reading.
                writeXPSDoc.Close();

                XpsDocument readXPSDoc = new XpsDocument(filePath, FileAccess.Read);

                fixedSeq = readXPSDoc.GetFixedDocumentSequence();
                readXPSDoc.Close();

                return new Tuple<string, FixedDocumentSequence>(filePath, fixedSeq);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller sees only the empty sequence
                // returned below.
                Logger.WriteLineError($"Report Preview Error : {ex}");
            }
            return new Tuple<string, FixedDocumentSequence>(filePath, fixedSeq);
        }
    }
}
