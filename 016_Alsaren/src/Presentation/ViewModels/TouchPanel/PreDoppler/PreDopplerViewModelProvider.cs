/*
 * Supplies the pre-Doppler view model for B mode and for the mode named "TNonL". The same view
 * model instance is built once and reused.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Presentation.ViewModels.TouchPanel.PreDoppler
{
    public class PreDopplerViewModelProvider : IModeViewModelProvider
    {
        private PreDopplerViewModel _viewModel;

        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            // Only the first parent passed in is used; later calls return the cached instance.
            if (_viewModel == null)
            {
                _viewModel = new PreDopplerViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }
        public bool Match(Alsaren.Models.Base.Modes.IMode mode)
        {
            return mode != null && (mode.Name == N.B || mode.Name == "TNonL");
        }
    }
}
