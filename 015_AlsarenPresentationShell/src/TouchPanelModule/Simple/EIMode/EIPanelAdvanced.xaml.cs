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
    public partial class EIPanelAdvanced : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIPanelAdvanced"/> class.
        /// </summary>
        public EIPanelAdvanced()
        {
            this.InitializeComponent();
            // Second live page in EIPanelCommon, after EIPanelNormal. It carries the same Advanced
            // tag as the second PW/CW live page.
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
