/*
 * Supplies the RF export mode to the touch panel: one RfExportViewModel is created lazily and
 * reused, and the provider matches every mode.
 */
using System.ComponentModel.Composition;
using Alsaren.Infrastructure.Commands;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.RFExport.ViewModels
{
    public class RfExportViewModelProvider : IModeViewModelProvider, IAdditionalPanel
    {
        private RfExportViewModel _viewModel;

        /// <summary>
        /// The first call builds and initializes the view model with that call's parent; later
        /// calls return the same instance and ignore their parent.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (_viewModel == null)
            {
                _viewModel = new RfExportViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }


        public bool Match(IMode mode)
        {
            // Returns true for every mode, with no condition.
            return true;
        }

    }

}
