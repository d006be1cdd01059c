/*
 * Pairs a printer name with its provider name; both are set once through the constructor and have
 * private setters.
 */
using System;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    public class PrinterProviderViewModel
    {
        public String PrinterName { get;private set; }

        public String ProviderName { get; private set; }

        public PrinterProviderViewModel(String printerName, String providerName)
        {
            PrinterName = printerName;
            ProviderName = providerName;
        }
    }
}
