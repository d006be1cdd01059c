// Written from its callers (ReportSummartyTextView, TermViewSelector): the view model of a template text element that
// diagnosis terms are inserted into, at the caret of its text box. Over a report editor's text section (the report
// editor's summary) its value is the section's text.
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class TermTextViewModel : Common.Client.Shared.Common.ViewModels.ViewModel
    {
        private readonly TermSectionViewModelBase _section;
        private string _value;
        private int _selectionStart;

        public TermTextViewModel(Element element)
        {
            Element = element;
        }

        public TermTextViewModel(Element element, TermSectionViewModelBase section) : this(element)
        {
            _section = section;
            _section.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TermSectionViewModelBase.Text)) OnPropertyChanged(nameof(Value));
            };
        }

        public Element Element { get; }

        public ElementTag Tag => Element?.Tag;

        public bool IsTextFocused { get; set; }

        public string Value
        {
            get => _section == null ? _value : _section.Text;
            set
            {
                if (Value == value) return;
                if (_section == null) _value = value;
                else _section.Text = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public int SelectionStart
        {
            get => _selectionStart;
            set
            {
                _selectionStart = value;
                OnPropertyChanged(nameof(SelectionStart));
            }
        }

        /// <summary>
        /// Inserts the term at the caret and moves the caret behind it.
        /// </summary>
        public void UpdateDiagnoseTerm(string term)
        {
            var text = Value ?? string.Empty;
            var start = SelectionStart < 0 || SelectionStart > text.Length ? text.Length : SelectionStart;
            Value = text.Insert(start, term ?? string.Empty);
            SelectionStart = start + (term?.Length ?? 0);
        }
    }
}
