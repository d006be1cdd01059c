/*
 * Defines the first Live sub-panel of the EI common panel, setting its view mode to Normal once
 * its XAML content has been built.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.EIMode
{
    /// <summary>
    /// Interaction logic for EIPanelNormal.xaml
    /// </summary>
    public partial class EIPanelNormal : ModeSubPanel
    {
        public EIPanelNormal()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Normal;
        }
    }
}
