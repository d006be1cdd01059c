/*
 * Null-object IPrinterProvider: one lazily created shared instance whose provider name is empty
 * and whose every query returns null instead of a list, configuration or printer, so callers must
 * handle null from each member.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.PrintModule
{
    public class EmptyPrinterProvider : IPrinterProvider
    {
        private static EmptyPrinterProvider _instance;

        public static EmptyPrinterProvider Instance
        {
            // The instance is built on first access and reused after that; the private constructor
            // stops other code from creating more.
            get { return _instance ?? (_instance = new EmptyPrinterProvider()); }
        }

        private EmptyPrinterProvider()
        {
            ProviderName = string.Empty;
        }

        public string ProviderName
        {
            get;
            private set;
        }

        public List<string> GetPrinters()
        {
            return null;
        }


        public IReadableList<IPrinter> GetPrintersWithDetail()
        {
            return null;
        }

        public PrintConfiguration GetDefaultConfiguration(string printerName)
        {
            return null;
        }

        public IPrinter GetPrinter(string printerName)
        {
            return null;
        }
    }
}
