using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.AdditionalFeatures.MicroImage;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// MicroImaging function adapter.
    /// </summary>
    public class MicroImagingFunctionAdapter : IViewModelAdapter
    {
        #region Private fields

        /// <summary>
        /// The live visual instance.
        /// </summary>
        private readonly ILiveVisual _liveVisual;

        /// <summary>
        /// The MicroImageFunction instance.
        /// </summary>
        private readonly LiveMicroImageFunction _microImageFunction;

        /// <summary>
        /// The target view model instance.
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        #endregion

        #region Implements IViewModelAdapter

        /// <summary>
        /// Gets or sets target view model instance.
        /// </summary>
        public NamedViewModelBase TargetViewModel
        {
            get
            {
                return this._targetViewModel;
            }
            set
            {
                if (this._targetViewModel != value)
                {
                    this._targetViewModel = value;
                    this.UpdateViewModelVisibility();
                }
            }
        }

        /// <summary>
        /// Gets or sets current index of visual state function.
        /// </summary>
        public int Index
        {
            get
            {
                return (null != this._microImageFunction && this._microImageFunction.Running) ? 1 : 0;
            }
            set
            {
                if (null == this._microImageFunction)
                {
                    return;
                }
                this._microImageFunction.Running = value > 0;
            }
        }

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Initializes  a new instance of <see cref="MicroImagingFunctionAdapter"/> class.
        /// </summary>
        /// <param name="liveVisual">The live visual instance</param>
        public MicroImagingFunctionAdapter(ILiveVisual liveVisual)
        {
            if (null == liveVisual) throw new ArgumentNullException("liveVisual");
            this._liveVisual = liveVisual;
            // The function may not be supported by this visual. In that case no events are hooked
            // and the control stays hidden.
            this._microImageFunction = liveVisual.SupportedFunctions.TryGetItem("MicroImageFunction") as LiveMicroImageFunction;
            if (null != this._microImageFunction)
            {
                this._microImageFunction.StateChanged += this.OnMicroImageFunctionStateChanged;
                // Freeze changes are observed only when the function exists, since visibility
                // without the function is always false.
                liveVisual.FreezedChanged += this.OnLiveVisualFreezedChanged;
            }
        }

        /// <summary>
        /// Called when the freeze state of the live visual changed.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnLiveVisualFreezedChanged(object sender, EventArgs e)
        {
            this.UpdateViewModelVisibility();
        }

        /// <summary>
        /// Update view model's visibility
        /// </summary>
        private void UpdateViewModelVisibility()
        {
            if (null != this._targetViewModel)
            {
                // When frozen, the control stays visible only while micro imaging is running, so a
                // frozen image made with it can still be switched off.
                if (this._liveVisual.Freezed)
                {
                    // we take responsibility for visual switching.
                    // if visual is freezed, visibility is decided by the running state of the 
                    // MicroImageFunction running state
                    this._targetViewModel.IsVisible = null != this._microImageFunction && this._microImageFunction.Running;
                }
                else
                {
                    // if live visual is not freezed, we should let app level code to hide/show us
                    this._targetViewModel.IsVisible = (null != this._microImageFunction);
                }
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when StateChanged.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">update data with event args.</param>
        private void OnMicroImageFunctionStateChanged(object sender, EventArgs e)
        {
            this.UpdateViewModelVisibility();
            // Passes no value text; the control gets only the index, 1 while running and 0
            // otherwise.
            if (null != this.TargetViewModel)
            {
                this.TargetViewModel.UpdateValue(null, this.Index);
            }
        }

        #endregion
    }
}
