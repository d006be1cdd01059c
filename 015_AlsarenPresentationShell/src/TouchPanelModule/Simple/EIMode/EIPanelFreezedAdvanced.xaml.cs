/*
 * Code-behind for the second EI sub-panel under the Freezed state. Its constructor only loads the
 * XAML layout and does not assign PanelMode itself.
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
    public partial class EIPanelFreezedAdvanced : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIPanelFreezedAdvanced"/> class.
        /// </summary>
        public EIPanelFreezedAdvanced()
        {
            this.InitializeComponent();
        }
    }
}
