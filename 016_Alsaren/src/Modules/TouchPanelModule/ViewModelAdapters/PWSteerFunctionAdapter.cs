/*
 * Drives a PW steer toggle from two functions: the control is visible and enabled only when the
 * steer function is enabled and flow TView is off. Each function comes through its own
 * FunctionFacade, and each facade's change callback is one of the two RegisterHandler overloads.
 * Those overloads move the event subscriptions to the new instance and recompute visibility. Both
 * facades are activated together when a view model attaches and deactivated together when it
 * detaches, and every path ends in UpdateVisible.
 */
using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.Functions;
using Alsaren.Models.TView;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// PW Steer function adapter.
    /// </summary>
    internal class PWSteerFunctionAdapter : IViewModelAdapter
    {
        #region Private fields

        /// <summary>
        /// The target view model instance.
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        /// <summary>
        /// Supplies the current SteerFunction or null; the Index setter forwards values to it.
        /// </summary>
        readonly FunctionFacade<SteerFunction> _steerFunctionFacade;
        /// <summary>
        /// Supplies the current TViewFunction or null; only its FlowTViewOn flag is read, in
        /// UpdateVisible.
        /// </summary>
        readonly FunctionFacade<TViewFunction> _tviewFunctionFacade;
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
                    if (_targetViewModel != null)
                    {
                        // Both facades are deactivated together, so neither stays active without a
                        // view model.
                        _steerFunctionFacade.DeActivate();
                        _tviewFunctionFacade.DeActivate();
                    }
                    this._targetViewModel = value;
                    if (null != this._targetViewModel)
                    {
                        _steerFunctionFacade.Activate();
                        _tviewFunctionFacade.Activate();
                        // Sets the initial state at once instead of waiting for a function event.
                        this.UpdateVisible();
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
                // currently this function is a ToggleButton, so
                // displayed value is meaningless
                return 0;
            }
            set
            {
                // Without a steer function, writes are ignored.
                if (this._steerFunctionFacade.Function == null)
                {
                    return;
                }
                // The written value goes straight to Steer. Because the getter always returns 0,
                // the control holds no selected position.
                this._steerFunctionFacade.Function.Steer(value);
            }
        }

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes  a new instance of <see cref="PWSteerFunctionAdapter"/> class.
        /// </summary>
        public PWSteerFunctionAdapter()
        {
            _steerFunctionFacade = new FunctionFacade<SteerFunction>("SteerFunction", RegisterHandler);
            _tviewFunctionFacade = new FunctionFacade<TViewFunction>("TViewFunction", RegisterHandler);
        }

        /// <summary>
        /// 注册SteerFunction相关的状态监听
        /// </summary>
        /// <param name="args"></param>
        private void RegisterHandler(FunctionChangedArgs<SteerFunction> args)
        {
            // Unsubscribes the old steer function before subscribing the new one, then recomputes,
            // so a null new function hides the control.
            var oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnSteerFunctionStateChanged;
            }
            oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged += OnSteerFunctionStateChanged;
            }
            UpdateVisible();
        }

        private void OnSteerFunctionStateChanged(object sender, System.EventArgs e)
        {
            UpdateVisible();
        }

        /// <summary>
        /// Does the same rewiring for the TView function, but on TViewStateChanged.
        /// </summary>
        private void RegisterHandler(FunctionChangedArgs<TViewFunction> args)
        {
            var oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.TViewStateChanged -= OnTViewStateChanged;
            }
            oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.TViewStateChanged += OnTViewStateChanged;
            }
            UpdateVisible();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when StateChanged.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnTViewStateChanged(object sender, TViewStateChangeEventArgs e)
        {
            // Events that arrive while no view model is attached are ignored.
            if (this.TargetViewModel == null)
            {
                return;
            }

            this.UpdateVisible();
        }

        /// <summary>
        /// Updates visibility and enabled state of the target view model.
        /// </summary>
        private void UpdateVisible()
        {
            if (null != this.TargetViewModel)
            {
                bool isTview = null != this._tviewFunctionFacade.Function && this._tviewFunctionFacade.Function.FlowTViewOn;
                bool isSteer = null != this._steerFunctionFacade.Function && this._steerFunctionFacade.Function.IsEnabled;
                // Visible and enabled get the same value. For example, steer enabled with flow
                // TView on gives false for both. A missing steer function also gives false, while
                // a missing TView function counts as TView off.
                this.TargetViewModel.IsEnabled = this.TargetViewModel.IsVisible = isSteer && !isTview;
            }
        }
        #endregion
    }
}
