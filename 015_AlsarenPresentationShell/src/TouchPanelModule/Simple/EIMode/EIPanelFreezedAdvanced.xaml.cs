#region Using

using System.Windows;
using System.Windows.Controls;

using CommonMessages = Alsaren.Infrastructure.Events.MessageTokens.CommonMessages;
using GraphicConstants = Alsaren.Infrastructure.Enums.GraphicConstantsEnum;

using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.TouchPanelModule.Common;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using BCModeViewModel = Alsaren.Modules.TouchPanelModule.BC.BCModeViewModel;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.TouchPanelModule.EI;

using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Windows;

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
            // Second page of the frozen list in EIPanelCommon, placed after EIPanelFreezed.
            this.InitializeComponent();
        }
    }
}
