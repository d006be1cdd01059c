/*
 * Supplies one lazily created MMode view model and matches any mode that is an MMode instance,
 * including subclasses.
 */
using Alsaren.Models.SpecificImpl.Modes;


namespace Alsaren.Modules.TouchPanelModule.ModeViewModels.Providers
{
    public class MModeViewModelProvider : IModeViewModelProvider
    {
        private MModeViewModel _viewModel;
        /// <summary>
        /// The first caller's parent is used, and InitializeViewModels runs before the instance is
        /// returned.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new MModeViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(Models.Base.Modes.IMode mode)
        {
            return mode is MMode;
        }
    }
}
