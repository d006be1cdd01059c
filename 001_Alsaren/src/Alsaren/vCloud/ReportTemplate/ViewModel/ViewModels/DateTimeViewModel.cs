// Written from its caller (DateTimeView): the view model of a report template date element.
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class DateTimeViewModel : ElementViewModel
    {
        public DateTimeViewModel(Element element) : base(element)
        {
        }
    }
}
