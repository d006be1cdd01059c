/*
 * Shows an elastography toggle on a touch-panel control and maps its open state to index 0 or 1.
 * The ElastoImageFunction is resolved through a FunctionFacade keyed by N.EI. Changes to that
 * function arrive in RegisterHandler, which rewires StateChanged and refreshes through
 * OnEiStateChanged. The facade is active only while a target view model is attached, and
 * visibility follows the function's IsEnabled flag.
 */
using System;
using System.Globalization;
using Alsaren.DataManager.Infrastructure;                                   
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.AdditionalFeatures;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// ElastoImage adapter.
    /// </summary>
    internal class ElastosonographyFunctionAdapter : IViewModelAdapter
    {
        #region Private fields

        /// <summary>
        /// The target view model instance.
        /// </summary>
        private NamedViewModelBase _targetViewModel;

         /// <summary>
         /// Facade that supplies the current ElastoImageFunction or null; it is read on every
         /// access instead of caching the instance.
         /// </summary>
         readonly FunctionFacade<ElastoImageFunction> _eiFunctionFacade;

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
                    // Detaching the previous view model deactivates the facade before the new view
                    // model is stored.
                    if (_targetViewModel != null)
                    {
                        _eiFunctionFacade.DeActivate();
                    }
                    this._targetViewModel = value;
                    if (this._targetViewModel != null)
                    {
                        _eiFunctionFacade.Activate();
                        // On attach only visibility is set here; the value is pushed later by
                        // OnEiStateChanged when the function reports a state change.
                        this._targetViewModel.IsVisible = _eiFunctionFacade.Function != null && _eiFunctionFacade.Function.IsEnabled;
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
                // With no function the index reads as 0, and the setter ignores writes.
                if (this._eiFunctionFacade.Function == null)
                {
                    return 0;
                }
                return this._eiFunctionFacade.Function.IsOpen ? 1 : 0;
            }
            set
            {
                if (this._eiFunctionFacade.Function == null)
                {
                    return;
                }
                // Positive values open elastography; zero or negative values close it.
                this._eiFunctionFacade.Function.IsOpen = value > 0;
            }
        }

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes  a new instance of <see cref="ElastosonographyFunctionAdapter"/> class.
        /// </summary>
        public ElastosonographyFunctionAdapter()
        {
            _eiFunctionFacade = new FunctionFacade<ElastoImageFunction>(DataManager.Infrastructure.N.EI, RegisterHandler);
        }

        /// <summary>
        /// Moves the StateChanged subscription from the old function to the new one, then refreshes
        /// the control.
        /// </summary>
        private void RegisterHandler(FunctionChangedArgs<ElastoImageFunction> args)
        {
            var oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged += OnEiStateChanged;
            }
            oldFunction = args.OldFunction;
            if (null != oldFunction)
            {
                oldFunction.StateChanged -= OnEiStateChanged;
            }
            OnEiStateChanged(oldFunction, EventArgs.Empty);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Called when StateChanged.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnEiStateChanged(object sender, EventArgs e)
        {
            var eiFunction = this._eiFunctionFacade.Function;
            // The control is shown and given the open flag ("True" or "False") with index 1 or 0
            // only while the function exists and is enabled. In every other case it is hidden.
            if (eiFunction != null && _eiFunctionFacade.Function.IsEnabled)
            {
                this._targetViewModel.IsVisible = eiFunction.IsEnabled;
                this.TargetViewModel.UpdateValue(eiFunction.IsOpen.ToString(CultureInfo.InvariantCulture), this.Index);
            }
            else
            {
                this._targetViewModel.IsVisible = false;
            }
        }

        #endregion
    }
}
