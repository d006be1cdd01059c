/*
 * Hosts the IMT trend view. On GenerateViewModel it reuses and reloads an existing ImtWindowVm
 * data context, or creates a new one when none is present.
 */
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.ViewModels.Measurement;
using Alsaren.Presentation.ViewModels.Measurement.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// Interaction logic for ImtTrendWindow.xaml
    /// </summary>
    public partial class ImtTrendWindow : FunctionWindow
    {
        public ImtTrendWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Runs after the base call so it sees whatever DataContext the base set. Any other
            // type, or null, is replaced by a fresh ImtWindowVm.
            var wvm = this.DataContext as ImtWindowVm;
            if (wvm == null)
                this.DataContext = new ImtWindowVm();
            else
            {
                wvm.Reload();
            }
        }

    }
}
