/*
 * Supplies one lazily created tissue view model for TissueMode instances, except those that also
 * implement ICBI.
 */
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels.Providers
{
    public class TissueViewModelProvider : IModeViewModelProvider
    {
        private TissueViewModel _viewModel;
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new TissueViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        /// <summary>
        /// Match is virtual, so a derived provider can widen or narrow which modes it claims.
        /// </summary>
        public virtual bool  Match(IMode mode)
        {
            return mode is TissueMode && !(mode is ICBI);
        }
    }
}
