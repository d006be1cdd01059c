/*
 * Code-behind for the ECG trace sub-panel that ECGPanelCommon lists under the Live state; its
 * constructor only loads the XAML and sets the panel mode to Live.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Services.SystemServices;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Models.SpecificImpl;
using Alsaren.Services.UIService;
using Alsaren.Infrastructure;
using System.Windows.Threading;
using Alsaren.Presentation.ViewModels;

namespace Alsaren.Presentation.Shell.TouchPanelModule.TraceMode
{
    /// <summary>
    /// Interaction logic for ECGPanelNormal.xaml
    /// </summary>
    public partial class ECGPanelNormal : ModeSubPanel
    {
        public ECGPanelNormal()
        {
            InitializeComponent();
            this.PanelMode = PanelViewModeEnum.Live;
        }
    }
}
