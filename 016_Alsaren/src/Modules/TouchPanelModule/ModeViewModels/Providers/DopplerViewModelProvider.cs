/*
 * Supplies the Doppler mode's view model. Match selects this provider for any DopplerMode.
 * GetModeViewModel builds and initializes one DopplerViewModel on its first call and returns that
 * same instance afterwards, ignoring later parent arguments.
 */
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Models.Base.Modes;
namespace Alsaren.Modules.TouchPanelModule.ModeViewModels.Providers {
    public class DopplerViewModelProvider : IModeViewModelProvider {
        private DopplerViewModel _viewModel;
        public ModeViewModelBase GetModeViewModel(ModesContainer parent) {
            if (_viewModel == null) {
                _viewModel = new DopplerViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(IMode mode) {
            return mode is DopplerMode;
        }
    }
}
