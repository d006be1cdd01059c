using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace vCloud.Windows.Report
{
    /// <summary>
    /// Written from its caller (ReportWindowBase.ShowPrintReportWindow): the print page of a
    /// generated report. Submit prints ReportFilePath on the chosen printer and closes the page.
    /// </summary>
    public class PrintReportPageViewModel : ModalPageViewModel, IPrintReportPageViewModel
    {
        private string _selectedPrinter;

        public PrintReportPageViewModel(List<string> printers)
        {
            Printers = printers;
            _selectedPrinter = printers.FirstOrDefault();
        }

        public List<string> Printers { get; }

        public string SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                if (_selectedPrinter == value) return;
                _selectedPrinter = value;
                OnPropertyChanged(() => SelectedPrinter);
            }
        }

        public string ReportFilePath { get; set; }

        protected override void OnExecuteSubmitCommand(object o)
        {
            PrintHelper.PrintReport(ReportFilePath, SelectedPrinter);
            base.OnExecuteSubmitCommand(o);
        }
    }
}
