// Written from its callers (RemotePatientPresentationTextView, ReportElementDataTemplateSelectorExtension): the view
// model of the remote patient presentation text element, whose value can also be dictated through the audio input dialog.
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class RemotePatientPresentationTextViewModel : ElementViewModel
    {
        public RemotePatientPresentationTextViewModel(Element element) : base(element)
        {
        }
    }
}
