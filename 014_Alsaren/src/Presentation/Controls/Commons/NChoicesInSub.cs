using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// A parameter with a list of choices on a touch sub panel (EIPanelAdvanced.xaml names it);
    /// it chooses like any ChoicesControl.
    /// </summary>
    public class NChoicesInSub : ChoicesControl
    {
    }
}
