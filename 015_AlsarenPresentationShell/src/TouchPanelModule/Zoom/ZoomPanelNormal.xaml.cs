/*
 * Zoom sub-panel that ZoomPanelCommon uses for both its frozen and live states. Its constructor
 * loads the XAML and sets PanelMode to None.
 */
using System.Windows;
using System.Windows.Controls;

using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.RenderModule.View.Containers.TouchPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Zoom {
    /// <summary>
    /// ZoomPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class ZoomPanelNormal : ModeSubPanel {
        public ZoomPanelNormal() {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.None;
        }
    }
}
