#region Using

using System.Windows;
using System.Windows.Controls;

using CommonMessages = Alsaren.Infrastructure.Events.MessageTokens.CommonMessages;
using Autocalc = Alsaren.Infrastructure.Events.MessageTokens.AutocalcMessageTokens;
using GraphicConstants = Alsaren.Infrastructure.Enums.GraphicConstantsEnum;

using Alsaren.Modules.TouchPanelModule.Common;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.PWCW;
using ProbeServices = Alsaren.Services.SystemServices.ProbeServices;
using ResourceManager = Alsaren.Infrastructure.ResourceManager;
using Alsaren.Modules.MeasureModule;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Windows;
using Alsaren.Modules.ExamInfoModule;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode
{
    public partial class PWCWPanelNormal : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PWCWPanelNormal"/> class.
        /// </summary>
        public PWCWPanelNormal()
        {
            this.InitializeComponent();
            // First page of the live list in PWCWPanelCommon. PanelMode is assigned after
            // InitializeComponent, so no value from the XAML stays in place.
            PanelMode = PanelViewModeEnum.Advanced2;
        }
    }
}
