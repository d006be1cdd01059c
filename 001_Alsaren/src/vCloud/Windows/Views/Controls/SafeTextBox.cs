using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// The chat pages' message input box. Declared nowhere in the sources; the pages use it as a
    /// text box whose paste command they handle themselves (CommandBindings, Text, SelectionStart).
    /// </summary>
    public class SafeTextBox : TextBox
    {
    }
}
