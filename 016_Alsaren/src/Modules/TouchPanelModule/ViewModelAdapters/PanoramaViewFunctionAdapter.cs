/*
 * Connects the panorama view function to a touch-panel toggle and to the "PView" page in the modes
 * container. The function comes from a FunctionFacade named "PanoramaViewFunction", whose changes
 * reach RegisterPanoramaViewFunctionHandler; that handler moves the StateChanged subscription and
 * refreshes. OnPanoramaViewFunctionStateChanged derives everything from two flags: Enabled decides
 * whether the toggle is shown, and Running drives the PView page and the toggle's value. The
 * facade is active only while a target view model is attached.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.AdditionalFeatures.PView;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.PView;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// PanoramaView adapter.
    /// </summary>
    public class PanoramaViewFunctionAdapter : IViewModelAdapter
    {
        #region Private fields

        /// <summary>
        /// The modes container
        /// </summary>
        private readonly ModesContainer _modesContainer;

        /// <summary>
        /// Public, so other code can reach the current PanoramaViewFunction; it is assigned once,
        /// in the constructor.
        /// </summary>
        public FunctionFacade<PanoramaViewFunction>  FunctionFacade { get; private set; }

        /// <summary>
        /// The target view model instance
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
                    // Deactivates the facade when the previous view model is detached, so it is
                    // active only while one is attached.
                    if (_targetViewModel != null)
                    {
                        FunctionFacade.DeActivate();
                    }
                    this._targetViewModel = value;
                    if (this._targetViewModel != null)
                    {
                        FunctionFacade.Activate();
                        // On attach only the toggle's visibility is set; the PView page and the
                        // value are updated by the next state change.
                        this._targetViewModel.IsVisible = FunctionFacade.Function != null && FunctionFacade.Function.Enabled;
                    }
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
                // The index is 1 only while the function exists and is running. With no function,
                // writes are ignored; otherwise any positive value starts it.
                return (this.FunctionFacade.Function != null && this.FunctionFacade.Function.Running) ? 1 : 0;
            }
            set
            {
                if (this.FunctionFacade.Function == null)
                {
                    return;
                }
                this.FunctionFacade.Function.Running = value > 0;
            }
        }

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes  a new instance of <see cref="PanoramaViewFunctionAdapter"/> class.
        /// </summary>
        /// <param name="container">Mode container instance</param>
        public PanoramaViewFunctionAdapter(ModesContainer container)
        {
            this._modesContainer = container;
            FunctionFacade = new FunctionFacade<PanoramaViewFunction>("PanoramaViewFunction", RegisterPanoramaViewFunctionHandler);
        }

        private void RegisterPanoramaViewFunctionHandler(FunctionChangedArgs<PanoramaViewFunction> args)
        {
            // The old function is unsubscribed before the new one is subscribed.
            var oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnPanoramaViewFunctionStateChanged;
            }
            oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged += OnPanoramaViewFunctionStateChanged;
            }
            // TargetViewModel may be null here; the handler skips it while no control is attached.
            OnPanoramaViewFunctionStateChanged(null, EventArgs.Empty);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Called when StateChanged.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnPanoramaViewFunctionStateChanged(object sender, EventArgs e)
        {
            var isPView = this.FunctionFacade.Function != null && this.FunctionFacade.Function.Enabled;
            // The PView page is optional: when the container has no "PView" item of type
            // PViewViewModel, only the toggle is updated.
            var pViewViewModel = this._modesContainer.Items.TryGetItem("PView") as PViewViewModel;
            if (isPView)
            {
                if (this.TargetViewModel != null)
                {
                    this.TargetViewModel.IsVisible = true;
                }
                if (pViewViewModel != null)
                {
                    // The page's visible, active and enabled flags all follow Running. For
                    // example, an enabled but stopped function hides and deactivates the page
                    // while the toggle stays visible.
                    pViewViewModel.IsVisible = this.FunctionFacade.Function.Running;
                    pViewViewModel.IsActive = this.FunctionFacade.Function.Running;
                    pViewViewModel.IsEnabled = this.FunctionFacade.Function.Running;
                }
                if (this.TargetViewModel != null)
                {
                    // Running.ToString() gives "True" or "False", paired with index 1 or 0.
                    this.TargetViewModel.UpdateValue(this.FunctionFacade.Function.Running.ToString(), this.Index);
                }
            }
            else
            {
                if (pViewViewModel != null)
                {
                    // When the function is disabled, the page is hidden and deactivated, but its
                    // IsEnabled flag is left as it was.
                    pViewViewModel.IsVisible = false;
                    pViewViewModel.IsActive = false;
                }
                if (this.TargetViewModel != null)
                {
                    this.TargetViewModel.IsVisible = false;
                }
            }
        }

        #endregion
    }
}
