/*
 * Supplies the touch panel view model for the EI mode, matched by mode name.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.TouchPanelModule.EI
{
    public class EIViewModelProvider : IModeViewModelProvider
    {
        private EIModeViewModel _viewModel;
        /// <summary>
        /// Creates and initializes the view model on the first call only; later calls return the
        /// cached instance and ignore the parent passed in.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new EIModeViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(IMode mode)
        {
            return mode != null && mode.Name == N.EI;
        }
    }
}
