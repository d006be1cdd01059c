/*
 * Code-behind for the only sub-panel of the TherapyI panel; the constructor loads its markup and
 * then sets the Normal view mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.TherapyIMode
{
    /// <summary>
    /// TherapyIPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class TherapyIPanelNormal
    {
        public TherapyIPanelNormal()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Normal;
        }
    }
}
