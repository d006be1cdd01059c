/*
 * A named source of printers that lists them by name or with detail and gives each printer's
 * default configuration.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.PrintModule
{
    public interface IPrinterProvider
    {
        string ProviderName { get; }
        List<string> GetPrinters();
        IReadableList<IPrinter> GetPrintersWithDetail();
        PrintConfiguration GetDefaultConfiguration(string printerName);
        IPrinter GetPrinter(string printerName);
    }
}
