/*
 * Advanced CBI sync sub-panel for the Portable layout, placed after the normal sync panel in the
 * Live list; the constructor loads the markup and sets the Advanced view mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode
{
    /// <summary>
    /// CBISyncPanelAdvancedPortable.xaml 的交互逻辑
    /// </summary>
    public partial class CBISyncPanelAdvancedPortable
    {
        public CBISyncPanelAdvancedPortable()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Advanced;
        }
    }
}
