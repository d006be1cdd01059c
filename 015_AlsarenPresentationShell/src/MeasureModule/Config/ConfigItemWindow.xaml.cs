/*
 * Hosts a configuration item window that takes the object handed to GenerateViewModel and uses it
 * directly as its binding source. If that object is null, the window logs a warning and clears the
 * binding source instead.
 */
using Alsaren.Infrastructure;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    /// Interaction logic for ConfigItemWindow.xaml
    /// </summary>
    public partial class ConfigItemWindow : FunctionWindow
    {
        public ConfigItemWindow()
        {
            this.InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // The base class still sees the null value before this check, so only this window's
            // own binding source is affected.
            if (dataContext==null)
            {
                Logger.WriteLineWarning("DataContext are not available for ConfigItemWindow");
                this.DataContext = null;
                return;
            }
            this.DataContext = dataContext;
        }

    }
}
