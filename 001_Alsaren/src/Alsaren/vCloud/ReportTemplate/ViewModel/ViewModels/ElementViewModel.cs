// Written for the element view models the report template views use (InputTextViewModel, DateTimeViewModel, the
// single/multi selected ones): the element, its tag and its value. They derive from it side by side, as the element
// template selector (ReportElementDataTemplateSelectorExtension) tells them apart by type.
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public abstract class ElementViewModel : Common.Client.Shared.Common.ViewModels.ViewModel
    {
        private string _value;

        protected ElementViewModel(Element element)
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
