/*
 * Supplies the PWV mode view model to the touch panel. Match accepts only a non-null mode whose
 * name equals N.PWV. GetModeViewModel builds and initializes one PWVViewModel on first use and
 * returns that same instance on every later call, whatever parent is passed.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.ViewModels.TouchPanel.ModeViewModels.Providers;

namespace Alsaren.Presentation.ViewModels.TouchPanel.PWV
{
    public class PWVViewModelProvider : IModeViewModelProvider
    {
        private PWVViewModel _viewModel;

        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new PWVViewModel(parent);
                _viewModel.InitializeViewModels();
            }

            return _viewModel;
        }

        public bool Match(IMode mode)
        {
            return mode != null && mode.Name == N.PWV;
        }
    }
}
