/*
 * Hands out one lazily built D3D4ViewModel for 3D/4D replay modes.
 */
namespace Alsaren.Modules.FourD.View.Replay
{
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;

    public class D3D4ViewModelProvider : ISpecialModeViewModelProvider
    {
        private D3D4ViewModel _viewModel;
        /// <summary>
        /// The first call creates and initializes the view model, and later calls return that same
        /// instance whatever parent they pass.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new D3D4ViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        /// <summary>
        /// A null mode yields false.
        /// </summary>
        public bool Match(IMode mode)
        {
            return mode is ID3D4 || (mode != null && mode.Visual is IReplayVisual && mode is IThreeD && ((IThreeD)mode).InPre3D);
        }
    }
}
