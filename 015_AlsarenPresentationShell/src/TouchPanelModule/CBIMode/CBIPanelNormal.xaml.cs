/*
 * Code-behind for the normal CBI sub-panel; once the markup is loaded, the constructor tags the
 * panel with the Normal view mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// CBIPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class CBIPanelNormal
    {
        public CBIPanelNormal()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Normal;
        }
    }
}
