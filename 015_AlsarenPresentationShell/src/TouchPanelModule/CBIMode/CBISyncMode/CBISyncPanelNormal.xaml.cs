/*
 * Normal CBI sync sub-panel, placed first in the Live list only under the Portable layout; its
 * constructor sets the Normal view mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode
{
    /// <summary>
    /// CBISyncPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class CBISyncPanelNormal 
    {
        public CBISyncPanelNormal()
        {
            InitializeComponent();
            this.PanelMode = Alsaren.Infrastructure.Enums.PanelViewModeEnum.Normal;
        }
    }
}
