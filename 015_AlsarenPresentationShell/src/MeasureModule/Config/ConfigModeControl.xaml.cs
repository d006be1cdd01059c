using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Alsaren.Modules.MeasureModule.Enumerates;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Modules.MeasureModule.View.Flow;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.Commons;
using Alsaren.Services.SystemServices.Controller;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    /// Interaction logic for ConfigModeControl.xaml
    /// </summary>
    public partial class ConfigModeControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the mode panel gets its data context from the hosting window.
        /// </summary>
        public ConfigModeControl()
        {
            this.InitializeComponent();
        }
    }
}
