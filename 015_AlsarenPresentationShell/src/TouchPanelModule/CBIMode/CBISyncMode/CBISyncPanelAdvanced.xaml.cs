/*
 * Advanced CBI sync sub-panel, shown in the Live state for any layout other than Portable; the
 * constructor loads the markup and sets the Advanced view mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode
{
    /// <summary>
    /// CBISyncPanelAdvanced.xaml 的交互逻辑
    /// </summary>
    public partial class CBISyncPanelAdvanced 
    {
        public CBISyncPanelAdvanced()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Advanced;
        }
    }
}
