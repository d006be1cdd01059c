/*
 * Probe and application selection form for the simple UI, which gets a
 * SimpleUIProbAppFormViewModel as its data context the first time GenerateViewModel runs.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Models.Base;
using Alsaren.Modules.ProbApplicationModule.View;
using Alsaren.Modules.SimpleUIModule.View.V2;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    /// <summary>
    /// SimpleProbeAppForm.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleProbeAppForm : AlsarenWindow
    {
        public SimpleProbeAppForm()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            SimpleUIProbAppFormViewModel vm = this.DataContext as SimpleUIProbAppFormViewModel;

            if(vm== null)
            {
                vm = new SimpleUIProbAppFormViewModel();
                // Initialized with the probe manager from the service locator before it is
                // assigned, so bindings first see an initialized view model; later calls keep the
                // existing one.
                vm.Initialize(Infrastructure.ServiceManager.Instance.GetService<IProbeManager>());
                this.DataContext = vm;
            }
        }
    }
}
