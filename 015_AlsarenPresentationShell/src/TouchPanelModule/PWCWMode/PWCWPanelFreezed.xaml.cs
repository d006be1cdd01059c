/*
 * Code-behind for the sub-panel shown in the PWCW group's Freezed state; it loads its XAML and
 * sets its panel mode to Freezed.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.PWCWMode
{
    /// <summary>
    /// Interaction logic for PWCWPanelFreezed.xaml
    /// </summary>
    public partial class PWCWPanelFreezed : ModeSubPanel
    {
        public PWCWPanelFreezed()
        {
            InitializeComponent();
            this.PanelMode = PanelViewModeEnum.Freezed;
        }

    }
}
