/*
 * Defines an optional BMode Live sub-panel, created only when the scanline gain compensation
 * option is on, that reports the same Advanced mode as BPanelAdvanced.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.BMode
{
    /// <summary>
    /// Interaction logic for STCPanel.xaml
    /// </summary>
    public partial class STCPanel : ModeSubPanel
    {
        public STCPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
