/*
 * Code-behind for the advanced sub-panel of the PWCW group; it loads its XAML and then tags itself
 * with the PWAdvanced panel mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.PWCWMode
{
    /// <summary>
    /// Interaction logic for PWCWPanelAdvanced.xaml
    /// </summary>
    public partial class PWCWPanelAdvanced: ModeSubPanel
    {
        public PWCWPanelAdvanced()
        {
            InitializeComponent();
            this.PanelMode = PanelViewModeEnum.PWAdvanced;
        }
        
    }
}
