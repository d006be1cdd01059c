/*
 * User control that hosts one ReplayPanel inside its scroll viewer.
 */
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.Replay
{
    /// <summary>
    /// Interaction logic for ReplayCommon.xaml
    /// </summary>
    public partial class ReplayCommon : UserControl
    {
        private AlsarenWindow _replayPanel;

        public ReplayCommon()
        {
            _replayPanel = new ReplayPanel();
            InitializeComponent();
            // Called after InitializeComponent so the XAML-defined content exists before the panel
            // is handed over.
            ScrollViewer.ResetItemsInContent(new[] { _replayPanel });
        }
    }
}
