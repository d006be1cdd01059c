using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    #region Volume by Volume Adapter
    /// <summary>
    /// View model adapter between Index value from user control and CineBackward/CineForward methods
    /// </summary>
    class VolByVolAdapter : IViewModelAdapter
    {
        #region Properties
        /// <summary>
        /// Step of replay
        /// Since this property do directly update to FW , always return 0
        /// </summary>
        public int Index { set { ReplayByFrame(value); } get { return 0; } }
        /// <summary>
        /// Target view model
        /// </summary>
        public NamedViewModelBase TargetViewModel { set; get; }
        /// <summary>
        /// Probe manager giving access to the active visual
        /// </summary>
        IProbeManager _probeManager;
        #endregion
         
        #region Constructor

        public VolByVolAdapter()
        {
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
        }
        #endregion

        #region Replay By Frame Method
        /// <summary>
        /// Method to replay a specified frame using pre-defined step.
        /// </summary>
        /// <param name="step">Step for replay</param>
        private void ReplayByFrame(int step)
        {
            if(_probeManager != null && _probeManager.ScanImage.ActiveVisual!=null)
            {
                // The auto-run switch to stop is the 3D one, or the STIC rotate one when the mode
                // is STIC.
                var AutoRunSpeed = RecordParams.THREE_D_AUTO_RUN_DELTA_VALUE;
                var visual = _probeManager.ScanImage.ActiveVisual;
                var tissueMode = visual.ActiveMode as IThreeD;
                
                if (tissueMode is IStic)
                {
                    AutoRunSpeed = RecordParams.TISSUE_STIC_ANGLE_ROTATE_DELTA_VALUE;
                }
                
                if (tissueMode != null)
                {
                    BoolParameter autoRunSwitch = visual.ActiveMode.Parameters.TryGetItem(AutoRunSpeed) as BoolParameter;
                    if (autoRunSwitch != null)
                    {
                        // Auto-run is turned off first so it does not fight the manual step.
                        if (autoRunSwitch.Value)
                        {
                            autoRunSwitch.Value = false;
                        }
                    }
                }

                var cinePlayer = visual.CinePlayer;
                if (cinePlayer != null)
                {
                    // Pause comes before setting the interval so the jump moves exactly step
                    // frames from the current frame.
                    cinePlayer.Pause();                 
                    cinePlayer.FrameInterval = step;
                    cinePlayer.Jump();
                }
            }
        }
        #endregion
    }

    #endregion
}
