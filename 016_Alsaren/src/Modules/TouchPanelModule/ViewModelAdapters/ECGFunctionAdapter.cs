/*
 * Mirrors the ECG function's open state onto a touch-panel control and keeps the "Trace" mode page
 * set up with the function's ECG mode. The ECG function comes through a FunctionFacade named
 * "ECGFunction", which reports replacements to RegisterHandler; that handler moves the
 * StateChanged subscription to the new instance and refreshes. The facade is activated only while
 * a target view model is attached. Every refresh goes through OnECGFunctionStateChanged, which
 * decides visibility from the active visual's freeze state and the function's enabled flag.
 */
using System;
using System.Globalization;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ECG;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.TraceMode;
using Alsaren.Infrastructure.ViewModelAdapters;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// ECG adapter.
    /// </summary>
    internal class ECGFunctionAdapter : IViewModelAdapter
    {
        #region Private fields

        /// <summary>
        /// The modes container
        /// </summary>
        private readonly ModesContainer _modesContainer;

        /// <summary>
        /// The target view model instance
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        /// <summary>
        /// Facade that supplies the current ECG function or null; members read the function through
        /// it rather than caching the instance.
        /// </summary>
        readonly FunctionFacade<ECGFunction> _ecgFunctionFacade;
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
                    // The facade is deactivated before switching, so it stays active only while a
                    // view model is attached.
                    if (_targetViewModel != null)
                    {
                        _ecgFunctionFacade.DeActivate();
                    }
                    this._targetViewModel = value;
                    if (this._targetViewModel != null)
                    {
                        // The refresh right after activation sets visibility, the Trace page and
                        // the value without waiting for a state change.
                        _ecgFunctionFacade.Activate();
                        OnECGFunctionStateChanged(_ecgFunctionFacade.Function, EventArgs.Empty); 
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
                // With no ECG function the index reads as 0, and the setter ignores writes.
                if (this._ecgFunctionFacade.Function == null)
                {
                    return 0;
                }
                return this._ecgFunctionFacade.Function.IsOpen ? 1 : 0;
            }
            set
            {
                if (this._ecgFunctionFacade.Function == null)
                {
                    return;
                }
                // Any positive index opens the function; 0 or a negative value closes it.
                this._ecgFunctionFacade.Function.IsOpen = value > 0;
            }
        }
       
        #endregion
        #region Constructor & Destructor

        /// <summary>
        /// Initializes  a new instance of <see cref="ECGFunctionAdapter"/> class.
        /// </summary>
        /// <param name="container">Mode container instance</param>
        public ECGFunctionAdapter(ModesContainer container)
        {
            this._modesContainer = container;
            _ecgFunctionFacade = new FunctionFacade<ECGFunction>("ECGFunction", RegisterHandler);
        }
        #endregion
        /// <summary>
        /// Subscribes the new function, unsubscribes the old one, then refreshes the control
        /// against the new function.
        /// </summary>
        private void RegisterHandler(FunctionChangedArgs<ECGFunction> args)
        {
            var oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged += OnECGFunctionStateChanged;
            }
            oldFunction = args.OldFunction;
            if (null != oldFunction)
            {
                oldFunction.StateChanged -= OnECGFunctionStateChanged;
            }
            OnECGFunctionStateChanged(args.NewFunction, EventArgs.Empty);
        }
        #region Event handlers

        /// <summary>
        /// Called when StateChanged.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnECGFunctionStateChanged(object sender, EventArgs e)
        {
            if (null != this._targetViewModel)
            {
                var func = _ecgFunctionFacade.Function;
                if (func != null)
                {
                    var activeVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    // A missing active visual counts as frozen. For example, an enabled function
                    // on a live visual shows the control, while a frozen or absent visual hides
                    // it.
                    var visualFreezed = activeVisual == null || activeVisual.IsFreezed;
                    this._targetViewModel.IsVisible = !visualFreezed && func.IsEnabled;
                    // When the container holds a "Trace" item that is a TraceViewModel, it is
                    // re-initialized with the current ECG mode on every refresh.
                    var traceModeItem = this._modesContainer.Items.TryGetItem("Trace") as TraceViewModel;
                    if (null != traceModeItem)
                    {
                        traceModeItem.Initialize(func.ECGMode);
                    }
                    // The value text is "True" or "False" and is paired with index 1 or 0.
                    this._targetViewModel.UpdateValue(func.IsOpen.ToString(CultureInfo.InvariantCulture), Index); 
                }
                else
                {
                    // Without an ECG function the control is hidden and no value is sent.
                    this._targetViewModel.IsVisible = false;
                }
            }
        }

        #endregion
    }
}
