#region Using

using System.Windows;
using System.Windows.Controls;

using CommonMessages = Alsaren.Infrastructure.Events.MessageTokens.CommonMessages;
using GraphicConstants = Alsaren.Infrastructure.Enums.GraphicConstantsEnum;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

using Alsaren.Modules.TouchPanelModule.Common;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.PWCW;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Windows;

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
            // Tagged Advanced, like the second live page. PWCWPanelCommon adds this third live
            // page only when the configured layout is "Portable".
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
