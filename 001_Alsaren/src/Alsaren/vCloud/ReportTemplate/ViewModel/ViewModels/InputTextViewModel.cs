// Written from its caller (InputTextView): the view model of a report template element whose value is typed as text.
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class InputTextViewModel : ElementViewModel
    {
        public InputTextViewModel(Element element) : base(element)
        {
        }
    }
}
