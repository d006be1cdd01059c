/*
 * Exposes the measure configuration window's Cancel command as CloseCommand and starts with a
 * Cancel result, so closing the window without confirming reports Cancel.
 */
using System.Windows.Input;
using Alsaren.Infrastructure.ViewModels;
using static Alsaren.Infrastructure.ViewModels.ModalUiViewModel;
using Alsaren.Modules.MeasureModule.View.Config;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure
{
    public class MeasureConfigWindowVm : MeasureConfigWindowVM
    {
        public ICommand CloseCommand { get; private set; } //true command

        public MeasureConfigWindowVm()
        {
            CloseCommand = Cancel;
            Result = ModalUiResult.Cancel;
        }
    }
}
