// Written from its caller (the template report editor's print): builds the Word document of a report, one paragraph
// per element of the template, in block order, with the value the report holds for it.
using Alsaren.vCloud.Report.Models;
using Syncfusion.DocIO.DLS;

namespace Alsaren.vCloud.ReportGenerator
{
    public static class ReportWordDocumentManager
    {
        public static object GetGenerateWordDocument(ReportInfo reportInfo)
        {
            if (reportInfo?.Template == null)
            {
                return null;
            }

            var document = new WordDocument();
            foreach (var block in reportInfo.Template.Blocks)
            {
                foreach (var element in block.Elements)
                {
                    if (element.Tag != null && reportInfo.ElementValues.TryGetValue(element.Tag, out var value))
                    {
                        document.AddParagraph($"{element.Tag.Name}: {value?.GetValue()}");
                    }
                }
            }

            return document;
        }
    }
}
