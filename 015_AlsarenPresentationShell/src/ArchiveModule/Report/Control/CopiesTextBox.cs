/*
 * A text box for a copy count that lets only digit keys through and resets any entry that is zero
 * or not a number to 1.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report.Control
{
    public class CopiesTextBox : InputTextBox
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Backspace returns before the event is marked, so it reaches the text box and deletes
            // normally.
            if (e.Key == Key.Back)
                return;

            // Shift plus a top-row digit is blocked because it types a symbol. Every other
            // non-digit key, including Delete and the arrows, is swallowed.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
            {
                e.Handled = false;
            }
            else if(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            TextChange[] changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);

            var offset = changes[0].Offset;
            if (changes[0].AddedLength > 0)
            {
                uint num;
                //输入值不为数字或者输入为0，则置为1
                if (!uint.TryParse(Text, out num) || num == 0)
                {
                    Text = "1";
                    // Puts the caret at the offset of the first change.
                    Select(offset, 0);
                }
            }
        }
    }
}
