/*
 * Supplies the flow view model for flow modes other than EIMode and TherapyIMode, creating it once
 * on first request.
 */
using Alsaren.Models.SpecificImpl.Modes;


namespace Alsaren.Modules.TouchPanelModule.ModeViewModels.Providers
{
    public class FlowViewModelProvider : IModeViewModelProvider
    {
        private FlowViewModel _viewModel;
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new FlowViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(Models.Base.Modes.IMode mode)
        {
            // An EIMode or TherapyIMode that is also a FlowMode does not match here.
            return mode is FlowMode && !(mode is EIMode) && !(mode is TherapyIMode);
        }
    }
}
