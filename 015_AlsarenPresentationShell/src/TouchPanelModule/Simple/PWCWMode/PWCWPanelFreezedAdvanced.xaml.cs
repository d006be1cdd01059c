/*
 * Code-behind for the second PWCW sub-panel under the Freezed state. Despite its name, it is
 * tagged with the Freezed view mode rather than Advanced.
 */
#region Using

using System.Windows;
using System.Windows.Controls;


using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode
{
    public partial class PWCWPanelFreezedAdvanced : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PWCWPanelFreezedAdvanced"/> class.
        /// </summary>
        public PWCWPanelFreezedAdvanced()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Freezed;
        }
    }
}
