/*
 * Supplies the DICOM mode view model for modes that implement either of the two DICOM mode
 * interfaces.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
namespace Alsaren.Modules.Dicom.View.ViewModels
{
    public class DicomViewModelProvider : ISpecialModeViewModelProvider
    {
        #region IModeViewModelProvider Members

        private DicomViewModel _viewModel;

        /// <summary>
        /// Creates the view model on the first call only; later calls return that same instance
        /// even when a different parent is passed.
        /// </summary>
        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (this._viewModel == null)
            {
                _viewModel = new DicomViewModel(parent);
                _viewModel.InitializeViewModels();
            }
            return _viewModel;
        }

        public bool Match(IMode mode)
        {
            return (mode is Models.Dicom.ReplayV1.Modes.IDicom) || (mode is Models.Dicom.Replay.Modes.IDicomMode);
        }

        #endregion
    }
}
