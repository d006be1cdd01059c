/*
 * Code-behind for the D4Panel sub-panel: the constructor loads its XAML content and puts the panel
 * into Adjust view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.D4
{
    /// <summary>
    /// D4Panel.xaml 的交互逻辑
    /// </summary>
    public partial class D4Panel : ModeSubPanel
    {
        public D4Panel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Adjust;
        }
    }
}
