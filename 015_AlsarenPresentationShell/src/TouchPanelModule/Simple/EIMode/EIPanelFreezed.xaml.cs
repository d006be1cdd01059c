/*
 * Code-behind for the EI sub-panel registered first under the Freezed state. It loads its XAML
 * layout and tags itself with the Freezed view mode.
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
    public partial class EIPanelFreezed : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIPanelFreezed"/> class.
        /// </summary>
        public EIPanelFreezed()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Freezed;
        }
    }
}
