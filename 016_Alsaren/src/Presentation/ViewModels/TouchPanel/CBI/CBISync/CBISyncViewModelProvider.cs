using Alsaren.Models.SpecificImpl.Modes.CBI;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync
{
    /// <summary>
    /// Provider for <see cref="CBISyncViewModel"/>
    /// </summary>
    public class CBISyncViewModelProvider : IModeViewModelProvider
    {
        /// <summary>
        /// Private filed for CBISyncViewModel
        /// </summary>
        private CBISyncViewModel _viewModel;

        #region Implementation of IModeViewModelProvider

        /// <summary>
        /// Gets the mode view model.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            // One view model per provider, created and initialized on first request; later calls
            // ignore the parent passed in.
            if (_viewModel == null)
            {
                _viewModel = new CBISyncViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        /// <summary>
        /// Determines whether the specified mode is match.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <returns>
        /// <c>true</c> if mode is matchable; otherwise, <c>false</c>.
        /// </returns>
        public bool Match(IMode mode)
        {
            // Only CBISyncMode instances are handled by this provider.
            return mode is CBISyncMode;
        }

        #endregion
    }
}
