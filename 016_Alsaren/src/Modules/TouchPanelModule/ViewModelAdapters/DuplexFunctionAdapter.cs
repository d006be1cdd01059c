using System;
using System.Globalization;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Functions;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// Duplex/Triplex adapter
    /// </summary>
    internal class DuplexFunctionAdapter : IViewModelAdapter
    {
        #region Public fields

        /// <summary>
        /// Display name for Duplex
        /// </summary>
        public const string DuplexName = "Duplex";

        /// <summary>
        /// Display name for Triplex
        /// </summary>
        public const string TriplexName = "Triplex";

        #endregion

        #region Private fields

        /// <summary>
        /// The visual stat function instance
        /// </summary>
        private readonly VisualStateFunction _duplexFunction;

        /// <summary>
        /// The target view model instance
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of <see cref="DuplexFunctionAdapter"/> class.
        /// </summary>
        /// <param name="duplexFunction">Visual state function instance</param>
        public DuplexFunctionAdapter(VisualStateFunction duplexFunction)
        {
            if (duplexFunction == null)
            {
                throw new ArgumentNullException("duplexFunction");
            }
            this._duplexFunction = duplexFunction;
            // Subscriptions are made here and never removed, so the function keeps this adapter
            // alive for as long as the function lives.
            this._duplexFunction.InTriplexChanged += this.OnInTriplexChanged;
            this._duplexFunction.StateChanged += this.OnDuplexFunctionStateChanged;
            this._duplexFunction.IsDuplexEnabledChanged += this.OnIsDuplexEanbledChanged;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when InTriplexChanged
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnInTriplexChanged(object sender, EventArgs e)
        {
            // Triplex is shown whenever the live visual has a flow component; a null Flow means
            // duplex. This also runs before a target view model is set only if the event fires
            // early, and then TargetViewModel would be null.
            if (null == this.TargetViewModel)
            {
                return;
            }
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            this.TargetViewModel.Description = probeManager.ScanImage.LiveVisual.Flow == null ?
                DuplexFunctionAdapter.DuplexName : DuplexFunctionAdapter.TriplexName;
        }

        /// <summary>
        /// Called when IsDuplexEanbledChanged
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnIsDuplexEanbledChanged(object sender, EventArgs e)
        {
            if (null == this.TargetViewModel)
            {
                return;
            }
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var isTriplex = probeManager.ScanImage.LiveVisual.Flow != null;
            // Visibility follows whichever enable flag matches the current mode: IsTriplexEnabled
            // when flow is present, IsDuplexEnabled otherwise.
            this.TargetViewModel.IsVisible = isTriplex ? this._duplexFunction.IsTriplexEnabled : this._duplexFunction.IsDuplexEnabled;
            // Also pushes the current value so a control that was just made visible does not show
            // a stale state.
            this.OnDuplexFunctionStateChanged(sender, e);
        }

        /// <summary>
        /// Called when StateChanged
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnDuplexFunctionStateChanged(object sender, EventArgs e)
        {
            if (null != this.TargetViewModel)
            {
                // The value text is the bool as "True" or "False" under the invariant culture,
                // paired with Index 1 or 0 for the same flag.
                this.TargetViewModel.UpdateValue(
                    this._duplexFunction.DuplexOrTriplex.ToString(CultureInfo.InvariantCulture), this.Index);
            }
        }

        #endregion

        #region Implement IViewModelAdapter

        /// <summary>
        /// Gets or sets target view model instance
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
                    if (this._targetViewModel != null)
                    {
                        // On attaching a new view model, value, description and visibility are all
                        // pushed at once so the control starts in step with the function; nothing
                        // is pushed when the view model is cleared.
                        this.OnDuplexFunctionStateChanged(null, null);
                        this.OnInTriplexChanged(null, null);
                        this.OnIsDuplexEanbledChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets current index of visual state function
        /// </summary>
        public int Index
        {
            get
            {
                // DuplexOrTriplex true maps to index 1, false to 0.
                return this._duplexFunction.DuplexOrTriplex ? 1 : 0;
            }
            set
            {
                // Any positive index turns the flag on; zero or a negative index turns it off.
                this._duplexFunction.DuplexOrTriplex = value > 0;
            }
        }

        #endregion
    }
}
