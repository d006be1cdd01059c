/*
 * Code-behind for the only sub-panel of the RF export panel, which is listed under both its
 * Freezed and its Live state; it loads its XAML and reports the Live panel mode whichever state
 * holds it.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Infrastructure;
using Alsaren.Services.UIService;
using Alsaren.Models.SpecificImpl;
using Alsaren.Services.SystemServices;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.ViewModels;

namespace Alsaren.Presentation.Shell.TouchPanelModule.RfExport
{
    /// <summary>
    /// Interaction logic for RfExportPanelNormal.xaml
    /// </summary>
    public partial class RfExportPanelNormal : ModeSubPanel
    {
        public RfExportPanelNormal()
        {
            InitializeComponent();
            this.PanelMode = PanelViewModeEnum.Live;
        }
                
    }
}
