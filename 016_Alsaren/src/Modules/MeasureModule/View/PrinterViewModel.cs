/*
 * Holds a printer provider together with a printer name, both set once in the constructor and
 * read-only afterwards.
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.MeasureModule.View
{
    public class PrinterViewModel:ViewModel
    {
        public IPrinterProvider PrinterProvider { get; private set; }

        public string PrinterName { get; private set; }

        public PrinterViewModel(IPrinterProvider printerProvider, string printerName)
        {
            PrinterProvider = printerProvider;
            PrinterName = printerName;
        }
    }
}
