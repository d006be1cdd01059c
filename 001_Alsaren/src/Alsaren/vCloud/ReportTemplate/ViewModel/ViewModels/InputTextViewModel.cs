// Written from its callers (InputTextView, and the other element views that derive from it): the view model of a
// report template element whose value is typed or picked as text; the editor makes it its CurrentElement on a click.
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class InputTextViewModel : Common.Client.Shared.Common.ViewModels.ViewModel
    {
        private string _value;

        public InputTextViewModel(Element element)
        {
            Element = element;
        }

        public Element Element { get; }

        public ElementTag Tag => Element?.Tag;

        public string Value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
    }
}
