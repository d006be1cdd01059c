/*
 * Code-behind for a XAML-defined user control. Construction only loads the markup, and all layout
 * and bindings come from that markup and the DataContext a parent supplies.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    /// Interaction logic for ConfigModeControl.xaml
    /// </summary>
    public partial class ConfigModeControl : UserControl
    {
        public ConfigModeControl()
        {
            this.InitializeComponent();
        }
    }
}
