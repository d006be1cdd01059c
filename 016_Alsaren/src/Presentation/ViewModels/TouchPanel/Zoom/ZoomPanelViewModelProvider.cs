/*
 * Supplies the zoom panel as an additional touch-panel page for every mode. It builds one
 * ZoomPanelViewModel on first request and returns it from then on.
 */
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base.Modes;
namespace Alsaren.Presentation.ViewModels.TouchPanel.Zoom
{
    public class ZoomPanelViewModelProvider : IModeViewModelProvider, IAdditionalPanel
    {
        private ZoomPanelViewModel _viewModel;
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            // The parent passed on later calls is ignored once the instance exists.
            if (_viewModel == null)
            {
                _viewModel = new ZoomPanelViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        /// <summary>
        /// Matches every mode unconditionally.
        /// </summary>
        public bool Match(IMode mode)
        {
            return true;
        }
    }
}
