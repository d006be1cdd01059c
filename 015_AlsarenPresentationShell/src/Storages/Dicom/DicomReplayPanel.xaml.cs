/*
 * DICOM replay sub-panel that loads its XAML and starts in Exit panel mode.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.Storages.Dicom
{
    public partial class DicomReplayPanel
    {
        public DicomReplayPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Exit;
        }
    }
}
