/*
 * Code-behind for a file browser user control; it only loads the component's XAML and holds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Presentation.Shell.BodyPatternModule
{
    /// <summary>
    /// Interaction logic for FileBrowserControl.xaml
    /// </summary>
    public partial class FileBrowserControl : UserControl
    {
        public FileBrowserControl()
        {
            InitializeComponent();
        }
    }
}
