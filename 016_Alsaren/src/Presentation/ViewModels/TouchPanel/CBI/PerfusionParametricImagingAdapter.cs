/*
 * Connects a touch-panel view model to the PerfusionParametricImagingFunction through a
 * FunctionFacade that looks the function up by name. Assigning a target activates the facade and
 * shows the control only if a function exists and is enabled; replacing a target deactivates the
 * facade first. Whenever the facade reports a different function instance, the StateChanged
 * subscription moves to the new instance and the target's visibility and 0/1 index are refreshed.
 */
using System;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.SpecificImpl.Modes.CBI;
using Alsaren.Models.SpecificImpl.Functions.CBISync;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class PerfusionParametricImagingAdapter : IViewModelAdapter
    {
        #region Private Members


        private readonly FunctionFacade<PerfusionParametricImagingFunction> _functionFacade;
        private NamedViewModelBase _targetViewModel;

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads 1 while the function is running and 0 when it is stopped or absent. A write starts
        /// the function for any value above zero and is ignored when there is no function.
        /// </summary>
        public int Index
        {
            get
            {
                if (_functionFacade.Function == null)
                {
                    return 0;
                }
                else
                    return _functionFacade.Function.Running ? 1 : 0;
            }
            set
            {
                if (_functionFacade.Function != null)
                {
                    _functionFacade.Function.Running = value > 0;
                }
            }
        }

        public NamedViewModelBase TargetViewModel
        {
            get
            {
                return _targetViewModel;
            }
            set
            {
                // Reassigning the same target does nothing, so the facade is not activated twice.
                if (!ReferenceEquals(_targetViewModel, value))
                {
                    // The Activate made for the old target is matched by this Deactivate before
                    // the new target activates the facade again.
                    if (_targetViewModel != null)
                    {
                        _functionFacade.DeActivate();
                    }
                    _targetViewModel = value;
                    if (_targetViewModel != null)
                    {
                        _functionFacade.Activate();
                        _targetViewModel.IsVisible = _functionFacade.Function != null && _functionFacade.Function.Enabled;
                    }
                }
            }
        }

        #endregion

        #region Constructor

        public PerfusionParametricImagingAdapter()
        {
            // The callback receives the old and new function instances whenever the facade's
            // function changes.
            _functionFacade = new FunctionFacade<PerfusionParametricImagingFunction>("PerfusionParametricImagingFunction", OnRegisterPPIFunctionEvents);
        }

      
        #endregion

        #region Private Functions

        private void OnRegisterPPIFunctionEvents(FunctionChangedArgs<PerfusionParametricImagingFunction> args)
        {
            // Despite its name, this variable first holds the new function, which gains the
            // handler, and is then reused for the old one, which loses it.
            var oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged += OnStateChanged;
            }

            oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnStateChanged;
            }

            // Refreshes at once so the target reflects the new function, or is hidden when there
            // is none.
            OnStateChanged(null, EventArgs.Empty);
        }

        private void OnRegisterCBISyncFunctionEvents(FunctionChangedArgs<CBISyncDisplayFunction> obj)
        {
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Visibility follows Enabled, not Running; Index then reports Running.
            TargetViewModel.IsVisible = _functionFacade.Function != null && _functionFacade.Function.Enabled;
            TargetViewModel.UpdateValue(null, Index);
        }
        #endregion

    }
}
