using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Img.Replay.Modes;

namespace Alsaren.Modules.Img.View.ViewModels
{
    /// <summary>
    /// Provider for <see cref="ImgViewModel"/>.
    /// </summary>
    public class ImgViewModelProvider : ISpecialModeViewModelProvider
    {
        /// <summary>
        /// One view model per provider, created lazily on first request and reused afterwards.
        /// </summary>
        private ImgViewModel _viewModel;

        /// <summary>
        /// interface for get mode viewmodel.
        /// </summary>
        /// <param name="parent">parent viewmodel.</param>
        /// <returns>mode viewmodel.</returns>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                // Any later call returns this instance even when a different parent is passed.
                _viewModel = new ImgViewModel(parent);

                _viewModel.InitializeViewModels();
            }

            return _viewModel;
        }

        /// <summary>
        /// interface
        /// </summary>
        /// <param name="mode">match the mode object or not.</param>
        /// <returns>match return true, or not return false;</returns>
        public bool Match(IMode mode)
        {
            // Only image replay modes get this view model.
            return mode is IImg;
        }
    }
}
