/*
 * Code-behind for the CBI sub-panel registered for the Freezed state; the constructor loads its
 * markup and then sets its view mode to Freezed.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// CBIPanelFreezed.xaml 的交互逻辑
    /// </summary>
    public partial class CBIPanelFreezed : ModeSubPanel
    {
        public CBIPanelFreezed()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Freezed;
        }
    }
}
