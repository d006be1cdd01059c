using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// An on/off parameter key on a touch sub panel (EIPanelAdvanced.xaml names it); it toggles
    /// like any AlsarenToggleButton.
    /// </summary>
    public class NBoolInSub : AlsarenToggleButton
    {
    }
}
