/*
 * Code-behind for the EI sub-panel registered first under the Live state. It loads its XAML layout
 * and then tags itself with the Normal view mode.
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
using Alsaren.Modules.TouchPanelModule.EI;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.EIMode
{
    public partial class EIPanelNormal : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EIPanelNormal"/> class.
        /// </summary>
        public EIPanelNormal()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Normal;
        }
    }
}
