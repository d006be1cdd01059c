/*
 * Code-behind for an extra PWCW advanced sub-panel that is created only for the Portable layout.
 * It loads its XAML layout and tags itself with the Advanced view mode.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode
{
    public partial class PWCWPanelAdvanced2 : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PWCWPanelAdvanced2"/> class.
        /// </summary>
        public PWCWPanelAdvanced2()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
