// Written from its callers (ReportSummartyTextView, TermViewSelector): the view model of a template text element that
// diagnosis terms are inserted into, at the caret of its text box.
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class TermTextViewModel : Common.Client.Shared.Common.ViewModels.ViewModel
    {
        private string _value;
        private int _selectionStart;

        public TermTextViewModel(Element element)
        {
            Element = element;
        }

        public Element Element { get; }

        public ElementTag Tag => Element?.Tag;

        public bool IsTextFocused { get; set; }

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
