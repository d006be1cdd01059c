/*
 * Describes one printer: the page sizes, types and orientations it supports, its defaults, the
 * current selection, and a factory for print jobs built from a PrintConfiguration.
 */
using System.Printing;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.PrintModule
{
    public interface IPrinter
    {
        IReadableList<string> SupportedPageSizes { get; }
        IReadableList<string> SupportedPageTypes { get; }
        IReadableList<PageOrientation> SupportedPageOrientations { get; }
        string DefaultPrinterPaperSize { get; }
        PageOrientation DefaultPageOrientation { get; }
        string DefaultPaperType { get; }
        string PrinterPaperSize { get; set; }
        PageOrientation PageOrientations { get; set; }
        string PaperType { get; set; }
        string PrinterName { get; }
        bool IsChanged { get; }
        IPrintJob CreatePrintJob(PrintConfiguration configuration);
    }
}
