/*
 * Supplies the touch panel view model for CBIMode modes. It creates and initializes a single
 * CBIViewModel on first request and returns it afterwards.
 */
namespace Alsaren.Modules.CBI.View
{
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.SpecificImpl.Modes;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;

    public class CBIViewModelProvider : IModeViewModelProvider
    {
        private CBIViewModel _viewModel;

        /// <summary>
        /// Only the first caller's parent reaches the view model. Every later call returns that
        /// same cached instance.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new CBIViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(IMode mode)
        {
            return mode is CBIMode;
        }
    }
}
