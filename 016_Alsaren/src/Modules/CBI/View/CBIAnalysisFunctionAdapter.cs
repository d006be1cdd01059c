/*
 * Binds a two-state view model to the running state of the function that the facade resolves under
 * the "CBIAnalysisFunction" key. Assigning a target activates the facade and sets the target's
 * visibility from the function's Enabled flag, while replacing or clearing the target first
 * deactivates the facade. When the facade reports a new function, the adapter moves its
 * StateChanged handler from the old function to the new one and pushes visibility and Index to the
 * target.
 */
using System;

using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Models.Base;

namespace Alsaren.Modules.CBI.View
{
    public class CBIAnalysisFunctionAdapter : IViewModelAdapter
    {
        private readonly FunctionFacade<CBIAnalysisFunction> _analysisFunctionFacade;

        private NamedViewModelBase _targetViewModel;

        /// <summary>
        /// Running maps to 1, and a stopped or absent function maps to 0. Setting any positive
        /// value starts the function, zero or less stops it, and the write is ignored when there is
        /// no function.
        /// </summary>
        public int Index
        {
            get
            {
                if (_analysisFunctionFacade.Function == null)
                {
                    return 0;
                }
                return _analysisFunctionFacade.Function.Running ? 1 : 0;
            }

            set
            {
                if (_analysisFunctionFacade.Function == null)
                {
                    return;
                }

                _analysisFunctionFacade.Function.Running = value > 0;
            }
        }

        public NamedViewModelBase TargetViewModel
        {
            get { return _targetViewModel; }
            set
            {
                if (_targetViewModel == value)
                {
                    return;
                }

                // Deactivating before the swap keeps the facade active only while a target is
                // assigned.
                if (_targetViewModel != null)
                {
                    _analysisFunctionFacade.DeActivate();
                }

                _targetViewModel = value;

                if (_targetViewModel != null)
                {
                    _analysisFunctionFacade.Activate();

                    _targetViewModel.IsVisible = _analysisFunctionFacade.Function != null &&
                                                 _analysisFunctionFacade.Function.Enabled;
                }
            }
        }

        public CBIAnalysisFunctionAdapter()
        {
            _analysisFunctionFacade = new FunctionFacade<CBIAnalysisFunction>(
                "CBIAnalysisFunction",
                OnRegisterCBIAnalysisFunctionEvents);
        }

        private void OnRegisterCBIAnalysisFunctionEvents(FunctionChangedArgs<CBIAnalysisFunction> args)
        {
            CBIAnalysisFunction newFunction = args.NewFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged += OnStateChanged;
            }

            CBIAnalysisFunction oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnStateChanged;
            }

            // A forced refresh makes the target show the new function, or its absence, at once
            // instead of waiting for the next StateChanged event.
            OnStateChanged(null, EventArgs.Empty);
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Visibility follows the function's Enabled flag, and UpdateValue then passes the 0/1
            // Index on to the target.
            TargetViewModel.IsVisible = _analysisFunctionFacade.Function != null &&
                                         _analysisFunctionFacade.Function.Enabled;
            TargetViewModel.UpdateValue(null, Index);
        }
    }
}
