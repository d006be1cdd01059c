/*
 * Code-behind for a PWCW mode sub-panel; it loads its XAML and then sets its panel mode.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode
{
    /// <summary>
    /// Interaction logic for PWCWPanelAdvanced.xaml
    /// </summary>
    public partial class PWCWPanelAdvanced : ModeSubPanel
    {
        public PWCWPanelAdvanced()
        {
            InitializeComponent();
            // Assigned only after InitializeComponent, as in every sub-panel in this group.
            this.PanelMode = PanelViewModeEnum.PWisFreezed;
        }
    }
}
