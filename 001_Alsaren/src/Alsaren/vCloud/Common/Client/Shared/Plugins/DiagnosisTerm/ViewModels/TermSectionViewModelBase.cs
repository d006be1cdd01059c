/*
 * Text-editing state for a diagnosis term box. It tracks Text, the caret position and the
 * selection, so that key input and chosen terms can be spliced in. "__" marks a blank: Tab selects
 * the next "__" after the current selection, wraps to the start, and raises NoRedirectEvent when
 * there is none. EnterKeyValue inserts a key at the caret or over the selection.
 * UpdateDiagnoseTerm inserts a term there, or adds it on a new line when the caret is at the end.
 * The Substring calls need SelectionStart and SelectionLength to lie within Text.
 */
using System;
using System.Runtime.CompilerServices;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public abstract class TermSectionViewModelBase : ViewModel
    {
        public event EventHandler NoRedirectEvent;
        public ButtonCommand TabKeyCommand { get; private set; }
        public ButtonCommand ClearCommand { get; private set; }

        /// <summary>
        /// The placeholder that marks a blank to fill in.
        /// </summary>
        private const string SearchString = "__";

        private bool _isTextFocused;

        public bool IsTextFocused
        {
            get => _isTextFocused;
            set
            {
                if (_isTextFocused != value)
                {
                    _isTextFocused = value;
                    OnPropertyChanged(nameof(IsTextFocused));
                }
            }
        }

        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        private int _selectionLength;
        public int SelectionLength
        {
            get => _selectionLength;
            set
            {
                if (_selectionLength != value)
                {
                    _selectionLength = value;
                    OnPropertyChanged(() => SelectionLength);
                }
            }
        }

        private int _selectionStart;
        public int SelectionStart
        {
            get => _selectionStart;
            set
            {
                if (_selectionStart != value)
                {
                    _selectionStart = value;
                    OnPropertyChanged(() => SelectionStart);
                }
            }
        }

        protected TermSectionViewModelBase()
        {
            TabKeyCommand = new ButtonCommand(OnTabKeyCommandExecute);
            ClearCommand = new ButtonCommand(OnClearCommandExecute, "Clear");
        }

        private void OnClearCommandExecute(object o)
        {
            Text = string.Empty;
        }

        private void OnTabKeyCommandExecute(object o)
        {
            try
            {
                // Searching starts one past the end of the selection, so the placeholder already
                // selected is skipped. Example: Text "a__b__" with start 1 and length 2 gives
                // min(4, 6) = 4, so the next match is at 4. A caret at or past the end searches
                // from 0.
                var selectionEnd = SelectionStart < Text.Length ? Math.Min(SelectionStart + SelectionLength + 1, Text.Length) : 0;
                var index = Text.IndexOf(SearchString, selectionEnd, StringComparison.Ordinal);
                // No match after the selection, so the search wraps to the start. In "a__b__" with
                // 4..6 selected, the search from 6 fails and the wrap finds 1.
                if (index == -1)
                {
                    index = Text.IndexOf(SearchString, 0, StringComparison.Ordinal);
                }

                if (index != -1)
                {
                    SelectionStart = index;
                    SelectionLength = SearchString.Length;
                }
                else
                {
                    // Listeners learn that Tab found no blank to select anywhere in the text.
                    OnNoRedirected();
                }
            }
            catch (Exception ex)
            {
                // A null Text makes Text.Length throw; the exception is logged and the selection
                // is left unchanged.
                Logger.WriteLineError($"OnTabKeyCommandExecute exception: {ex}");
            }
        }

        private void OnNoRedirected()
        {
            NoRedirectEvent?.Invoke(this, null);
        }

        public void EnterKeyValue(string keyValue)
        {
            // The key name "Space" becomes a literal space.
            if (keyValue == "Space")
            {
                keyValue = " ";
            }

            if (string.IsNullOrEmpty(Text))
            {
                // On null or empty Text, the concatenation yields just the key, and the caret
                // moves to its end.
                Text = Text + keyValue;
                SelectionStart = Text.Length;
            }
            else
            {
                if (SelectionStart != Text.Length)
                {
                    // Replaces the selected range, or inserts at the caret when the length is 0,
                    // and places the caret after the new text. Example: "a__b" with start 1 and
                    // length 2 plus key "x" gives "axb" with the caret at 2.
                    var selectionEnd = SelectionStart + SelectionLength;
                    var selectionStart = SelectionStart;
                    Text = $"{Text.Substring(0, SelectionStart)}{keyValue}{Text.Substring(selectionEnd)}";
                    SelectionStart = selectionStart + keyValue.Length;
                    SelectionLength = 0;
                }
                else
                {
                    Text = Text + keyValue;
                    SelectionStart = Text.Length;
                }
            }

            // Setting false and then true makes IsTextFocused raise PropertyChanged even when the
            // box was already focused.
            if (IsTextFocused)
            {
                IsTextFocused = false;
            }

            IsTextFocused = true;
        }

        public void UpdateDiagnoseTerm(string diagnoseTerm)
        {
            if (string.IsNullOrEmpty(Text))
            {
                Text = Text + diagnoseTerm;
            }
            else
            {
                if (SelectionStart != Text.Length)
                {
                    // The selected range is replaced by the term, and the caret then moves to the
                    // end of the whole text, not just past the inserted term.
                    var selectionEnd = SelectionStart + SelectionLength;
                    Text = $"{Text.Substring(0, SelectionStart)}{diagnoseTerm}{Text.Substring(selectionEnd)}";
                }
                else
                {
                    // With the caret at the end, the term is appended on a new line instead of
                    // straight after the existing text.
                    Text = $"{Text}{Environment.NewLine}{diagnoseTerm}";
                }
            }

            SelectionStart = Text.Length;
        }
    }
}
