/*
 * Restricts an input text box to port numbers: key filtering lets through only digits and
 * Backspace, and any added text that makes the whole value fail to parse as an unsigned integer is
 * taken back out.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.SystemSettingModule.Control
{
    public class PortTextBox : InputTextBox
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Backspace returns at once and leaves e.Handled as it was, so the deletion goes
            // ahead.
            if (e.Key == Key.Back)
            {
                return;
            }

            const Key lastKey = Key.D9;

            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                e.Handled = false;
                return;
            }

            if (e.Key >= Key.D0 && e.Key <= lastKey)
            {
                // Top-row digits pass only when the modifier state is not exactly Shift, because
                // Shift turns those keys into symbols; Ctrl or Ctrl+Shift with a digit still
                // passes.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    e.Handled = false;
                    return;
                }
            }
            e.Handled = true;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            var changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);
            // Only the first change is examined. For example, pasting "a" at offset 2 of "80"
            // gives "80a", which fails uint.TryParse, so Remove(2, 1) restores "80" and the caret
            // goes back to offset 2.
            int index = changes[0].Offset;
            if (changes[0].AddedLength > 0)
            {
                uint portNum;
                if (!uint.TryParse(Text, out portNum))
                {
                    Text = Text.Remove(index, changes[0].AddedLength);
                    Select(index, 0);
                }
            }
        }
    }
}
