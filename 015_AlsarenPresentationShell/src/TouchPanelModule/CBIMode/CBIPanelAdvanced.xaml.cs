/*
 * Code-behind for the advanced CBI sub-panel: after its markup is loaded, the constructor marks
 * the panel with the Advanced view mode.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// CBIPanelAdvanced.xaml 的交互逻辑
    /// </summary>
    public partial class CBIPanelAdvanced
    {
        public CBIPanelAdvanced()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Advanced;
        }
    }
}
