/*
 * Code-behind for the only PreDoppler sub-panel. It loads its XAML layout and tags itself with the
 * Normal view mode.
 */
#region Using

using System.Windows;
using System.Windows.Controls;


using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PreDoppler
{
    public partial class PreDopplerPanelNormal : ModeSubPanel
    {
        public PreDopplerPanelNormal()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Normal;
        }
    }
}
