/*
 * Image replay sub-panel code-behind: after loading its XAML it sets the panel mode to Exit, like
 * the AVI and DICOM replay panels.
 */
using System.Runtime.Remoting.Contexts;
using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.Img.View.ViewModels;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.TouchPanelModule;

namespace Alsaren.Presentation.Shell.Storages.Img
{
    public partial class ImgReplayPanel
    {
        public ImgReplayPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Exit;
        }
    }
}
