/*
 * Exposes the center-line function's visibility as a two-state touch-panel control. A
 * FunctionFacade for "CenterLine" is activated only while a target view model is attached. Its
 * callback moves the StateChanged subscription from the old function instance to the new one. Each
 * state change raises IsAvailableChanged and pushes the current visibility to the view model as
 * invariant-culture text.
 */
using System;
using System.Globalization;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure;
using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class CenterLineFunctionAdapter : IViewModelAdapter
    {
        /// <summary>
        /// Built with OnRegisterCenterLineFunctionEvents, whose argument carries the old and new
        /// function instances.
        /// </summary>
        private readonly FunctionFacade<CenterLineFunction> _centerLineFunctionFacade;

        public CenterLineFunctionAdapter()
        {
            _centerLineFunctionFacade = new FunctionFacade<CenterLineFunction>("CenterLine", OnRegisterCenterLineFunctionEvents);
        }

        /// <summary>
        /// Subscribes to the new function and runs OnStateChanged at once, so the view model shows
        /// the current state without waiting for an event. The old function is then unsubscribed so
        /// it no longer drives this adapter. The same local variable is reused for the old
        /// instance.
        /// </summary>
        private void OnRegisterCenterLineFunctionEvents(FunctionChangedArgs<CenterLineFunction> args)
        {
            CenterLineFunction newFunction = args.NewFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged += OnStateChanged;
                OnStateChanged(newFunction, EventArgs.Empty);
            }

            newFunction = args.OldFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged -= OnStateChanged;
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            OnIsAvailableChanged();
            TargetViewModel.UpdateValue(_centerLineFunctionFacade.Function.Visible.ToString(CultureInfo.InvariantCulture), Index);
        }

        public bool IsAvailable
        {
            get { return _centerLineFunctionFacade.Function.IsAvailable; }
        }

        public event EventHandler IsAvailableChanged;

        protected virtual void OnIsAvailableChanged()
        {
            var handler = IsAvailableChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public int Index
        {

            // Reads 1 only when a function is bound and visible, otherwise 0. Any positive write
            // shows the center line and zero or less hides it. Writes are ignored while no
            // function is bound.
            get { return _centerLineFunctionFacade.Function==null ? 0 : _centerLineFunctionFacade.Function.Visible ? 1 : 0; }
            set { if (_centerLineFunctionFacade.Function == null) return; _centerLineFunctionFacade.Function.Visible = (value > 0); }
        }

        #region IViewModelAdapter implementation

        NamedViewModelBase _targetViewModel;
        public NamedViewModelBase TargetViewModel
        {
            get { return _targetViewModel; }
            // Assigning the same instance does nothing. Replacing one view model with another
            // deactivates and then reactivates the facade. Assigning null only deactivates it, and
            // assigning a view model where there was none only activates it.
            set
            {
                if (_targetViewModel == value)
                    return;

                if (_targetViewModel != null)
                {
                    _centerLineFunctionFacade.DeActivate();
                }

                _targetViewModel = value;

                if (_targetViewModel != null)
                {
                    _centerLineFunctionFacade.Activate();
                }
            }
        }
        #endregion
    }
}
