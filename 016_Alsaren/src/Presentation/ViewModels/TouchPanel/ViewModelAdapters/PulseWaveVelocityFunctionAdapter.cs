/*
 * Adapts a pulse wave velocity function to an on/off view model. Index reads 1 for any state other
 * than Idle, and writing a positive Index switches the function on while zero or less switches it
 * off. A FunctionFacade tracks the current function instance and calls RegisterHandler on each
 * swap, so the StateChanged subscription moves from the old instance to the new one. The facade is
 * active only while a target view model is attached. Each state change refreshes the target's
 * visibility from IsEnabled and pushes the new on/off value.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters
{
    public class PulseWaveVelocityFunctionAdapter : IViewModelAdapter
    {
        private NamedViewModelBase _targetViewModel;
        private readonly Alsaren.Models.Base.FunctionFacade<Alsaren.Models.SpecificImpl.PWV.PulseWaveVelocityFunction> _functionFacade;

        public NamedViewModelBase TargetViewModel
        {
            get { return _targetViewModel; }
            set
            {
                // Assigning the same target again is ignored, so the facade is not activated
                // twice.
                if (_targetViewModel == value)
                {
                    return;
                }

                if (_targetViewModel != null)
                {
                    // Moving from one target to another deactivates and then reactivates the
                    // facade; setting null only deactivates it.
                    _functionFacade.DeActivate();
                }

                _targetViewModel = value;

                if (_targetViewModel != null)
                {
                    _functionFacade.Activate();
                    _targetViewModel.IsVisible = _functionFacade.Function != null && _functionFacade.Function.IsEnabled;
                }
            }
        }

        public int Index
        {
            get
            {
                if (_functionFacade.Function == null)
                {
                    // With no current function, the index reads as off and writes are dropped.
                    return 0;
                }
                else
                {
                    return _functionFacade.Function.RunningState == Alsaren.Models.SpecificImpl.PWV.PWVState.Idle ? 0 :1;
                }
            }
            set
            {
                if (_functionFacade.Function == null)
                {
                    return;
                }
                _functionFacade.Function.SwitchPWV(value > 0);
            }
        }

        public PulseWaveVelocityFunctionAdapter()
        {
            _functionFacade = new Alsaren.Models.Base.FunctionFacade<Alsaren.Models.SpecificImpl.PWV.PulseWaveVelocityFunction>(N.PWV, RegisterHandler);
        }
        private void RegisterHandler(Alsaren.Models.Base.FunctionChangedArgs<Alsaren.Models.SpecificImpl.PWV.PulseWaveVelocityFunction> args)
        {
            var fa = args.NewFunction;
            if (fa != null)
            {
                fa.StateChanged += OnPWVFunctionStateChanged;
            }

            fa = args.OldFunction;
            if (fa != null)
            {
                fa.StateChanged -= OnPWVFunctionStateChanged;
            }

            // Refreshes after each swap; the handler reads the facade's current function rather
            // than its sender argument.
            OnPWVFunctionStateChanged(fa, System.EventArgs.Empty);
        }
        private void OnPWVFunctionStateChanged(object sender, System.EventArgs e)
        {
            var function = _functionFacade.Function;
            // Only an existing, enabled function makes the target visible; in every other case the
            // target is hidden.
            if (function != null && _functionFacade.Function.IsEnabled)
            {
                _targetViewModel.IsVisible = function.IsEnabled;
                // The first argument is the on/off flag as text, "True" or "False"; the second is
                // the same state as Index, 1 or 0.
                TargetViewModel.UpdateValue((function.RunningState != Alsaren.Models.SpecificImpl.PWV.PWVState.Idle).ToString(),Index);
            }
            else
            {
                _targetViewModel.IsVisible = false;
            }
        }
    }
}
