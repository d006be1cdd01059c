/*
 * Replay sub-panel that loads its XAML, then sets its panel mode to the 3D mode value.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.Replay
{
    /// <summary>
    /// Interaction logic for ReplayPanel.xaml
    /// </summary>
    public partial class ReplayPanel : ModeSubPanel
    {
        public ReplayPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Mode3D;
        }
    }
}
