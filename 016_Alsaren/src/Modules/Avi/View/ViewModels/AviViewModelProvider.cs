/*
 * Supplies the touch panel view model for any mode implementing IAvi. It builds and initializes
 * one AviViewModel on first request and reuses it afterwards.
 */
namespace Alsaren.Modules.Avi.View.ViewModels
{
    using Alsaren.Models.Avi.Replay.Modes;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;

    public class AviViewModelProvider : ISpecialModeViewModelProvider
    {
        private AviViewModel _viewModel;

        /// <summary>
        /// The parent is used only on the first call. Later calls return the cached instance
        /// whatever parent is passed.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new AviViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(IMode mode)
        {
            return mode is IAvi;
        }
    }
}
