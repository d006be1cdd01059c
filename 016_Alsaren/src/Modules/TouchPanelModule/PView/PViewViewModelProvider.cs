/*
 * Supplies the panorama view model to the touch panel, creating it and initialising its child view
 * models on the first request. Later requests return the same instance, and it claims to match any
 * mode.
 */
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Modes;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Infrastructure.Commands;
namespace Alsaren.Modules.TouchPanelModule.PView
{
    public class PViewViewModelProvider : IModeViewModelProvider, IAdditionalPanel
    {
        private PViewViewModel _viewModel;
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            // The parent passed on later calls is ignored; the instance stays bound to the parent
            // from the first call.
            if (_viewModel == null)
            {
                _viewModel = new PViewViewModel(parent);
                _viewModel.InitializeViewModels();
            }
           
            return _viewModel;
        }
        public bool Match(IMode mode)
        {
            // Accepts every mode.
            return true;
        }
    }
}
