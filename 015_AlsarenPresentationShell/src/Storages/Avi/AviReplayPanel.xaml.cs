/*
 * AVI replay sub-panel that loads its XAML and starts in Exit panel mode.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.Storages.Avi
{
    public partial class AviReplayPanel
    {
        public AviReplayPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Exit;
        }
    }
}
