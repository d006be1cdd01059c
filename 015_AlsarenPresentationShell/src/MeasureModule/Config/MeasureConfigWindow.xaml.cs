/*
 * Hosts the measurement configuration window. It passes the incoming object to the base class and
 * then ignores it, binding instead to a freshly created MeasureConfigWindowVM.
 */
using System.Windows;
using System.Windows.Data;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Utilities;
using Binding = System.Windows.Data.Binding;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    ///     Interaction logic for MeasureConfigWindow.xaml
    /// </summary>
    public partial class MeasureConfigWindow : FunctionWindow
    {
        public MeasureConfigWindow()
        {
            this.InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Each call replaces the DataContext with a new view model, so any state held by an
            // earlier one is dropped.
            this.DataContext = new MeasureConfigWindowVM();
        }
    }
}
