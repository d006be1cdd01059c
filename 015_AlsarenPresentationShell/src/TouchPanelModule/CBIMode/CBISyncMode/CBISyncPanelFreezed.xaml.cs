/*
 * Code-behind for the sub-panel that the CBI sync mode registers for Freezed; the constructor sets
 * the Freezed view mode after loading the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode
{
    /// <summary>
    /// CBISyncPanelFreezed.xaml 的交互逻辑
    /// </summary>
    public partial class CBISyncPanelFreezed
    {
        public CBISyncPanelFreezed()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Freezed;
        }
    }
}
