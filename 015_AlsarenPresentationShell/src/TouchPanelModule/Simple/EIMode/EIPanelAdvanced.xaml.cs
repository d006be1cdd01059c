/*
 * Code-behind for the EI advanced sub-panel that sits second in the Live list. It loads its XAML
 * layout and then tags itself with the Advanced view mode.
 */
#region Using

using System.Windows;
using System.Windows.Controls;


using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.TouchPanelModule.EI;

using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.EIMode
{
    public partial class EIPanelAdvanced : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIPanelAdvanced"/> class.
        /// </summary>
        public EIPanelAdvanced()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
