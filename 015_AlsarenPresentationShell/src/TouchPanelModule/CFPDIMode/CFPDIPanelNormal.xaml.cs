/*
 * Defines the first Live sub-panel of the CFPDI common panel, setting its view mode to Normal once
 * its XAML content has been built.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CFPDIMode
{
    /// <summary>
    /// Interaction logic for CFPDIPanelNormal.xaml
    /// </summary>
    public partial class CFPDIPanelNormal : ModeSubPanel
    {
        public CFPDIPanelNormal()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Normal;
        }
    }
}
