/*
 * Window that hands its root element to SetSlideRoot and guarantees a ProbAppFormViewModel as
 * DataContext. After the base builds the view model, a DataContext that is null or of another type
 * is replaced by a new one initialized with the probe manager service.
 */
using System.Windows.Controls;
using Alsaren.Models.Base;
using Alsaren.Modules.ProbApplicationModule.View;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Shell.ProbApplicationModule
{
    public partial class ProbAppForm : AlsarenWindow
    {

        public ProbAppForm()
        {
            InitializeComponent();
            SetSlideRoot(this.root);
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            var viewModel = DataContext as ProbAppFormViewModel;
            if (viewModel == null)
            {
                var vm = new ProbAppFormViewModel();
                vm.Initialize(ServiceManager.Instance.GetService<IProbeManager>());
                DataContext = vm;
            }
        }
    }
}
