/*
 * Code-behind for the PWCW sub-panel registered first under the Live state. It loads its XAML
 * layout and then tags itself with the Normal view mode.
 */
#region Using

using System.Windows;
using System.Windows.Controls;


using Alsaren.Modules.TouchPanelModule.CommonPanel;
using ResourceManager = Alsaren.Infrastructure.ResourceManager;
using Alsaren.Modules.MeasureModule;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

using Alsaren.Presentation.Controls.Commons;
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
            PanelMode = PanelViewModeEnum.Normal;
        }
    }
}
