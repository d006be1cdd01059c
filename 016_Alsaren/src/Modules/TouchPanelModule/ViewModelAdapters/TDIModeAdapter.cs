/*
 * Ties a touch-panel switch to the TDI mode function reached through a FunctionFacade. Attaching a
 * target view model activates the facade, and detaching deactivates it. The facade calls
 * RegisterHandler whenever the function object is swapped, which moves the StateChanged
 * subscription from the old object to the new one and refreshes the control. Index reads and
 * writes the function's IsOpen as 1 or 0. The control is shown only while a function exists and is
 * enabled.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using System.Globalization;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Infrastructure.ViewModelAdapters;
    using Alsaren.Models.AdditionalFeatures;
    using Alsaren.Models.Base;

    /// <summary>
    /// TDI 功能开启与关阅的适配器。
    /// </summary>
    internal class TDIModeAdapter : IViewModelAdapter
    {
        /// <summary>
        /// 目标的 NamedViewModelBase。
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        /// <summary>
        /// TDI 功能 Facade。
        /// </summary>
        private readonly FunctionFacade<TDIModeFunction> _tdiFunctionFacade;

        /// <summary>
        /// 获取或设置目标的 NamedViewModelBase。
        /// </summary>
        public NamedViewModelBase TargetViewModel
        {
            get
            {
                return _targetViewModel;
            }

            set
            {
                // Setting the same view model again does nothing, so the facade is not activated
                // twice.
                if (_targetViewModel != value)
                {
                    if (_targetViewModel != null)
                    {
                        _tdiFunctionFacade.DeActivate();
                    }

                    _targetViewModel = value;

                    if (_targetViewModel != null)
                    {
                        _tdiFunctionFacade.Activate();
                        // Sets visibility at once from the current function; a missing function
                        // hides the control.
                        _targetViewModel.IsVisible = _tdiFunctionFacade.Function != null && _tdiFunctionFacade.Function.IsEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置值。
        /// </summary>
        public int Index
        {
            get
            {
                if (_tdiFunctionFacade.Function == null)
                {
                    return 0;
                }

                return _tdiFunctionFacade.Function.IsOpen ? 1 : 0;
            }

            set
            {
                if (_tdiFunctionFacade.Function == null)
                {
                    return;
                }

                // Any positive value opens TDI, and zero or a negative value closes it; without a
                // function the write is dropped.
                _tdiFunctionFacade.Function.IsOpen = value > 0;
            }
        }

        /// <summary>
        /// 初始化 TDIModeAdapter 新实例。
        /// </summary>
        public TDIModeAdapter()
        {
            _tdiFunctionFacade = new FunctionFacade<TDIModeFunction>(N.TDI, RegisterHandler);
        }

        /// <summary>
        /// 当TDI功能对象改变时
        /// </summary>
        /// <param name="args">参数</param>
        private void RegisterHandler(FunctionChangedArgs<TDIModeFunction> args)
        {
            // Moves the StateChanged handler from the old function object to the new one.
            TDIModeFunction function = args.NewFunction;
            if (function != null)
            {
                function.StateChanged += OnEiStateChanged;
            }

            function = args.OldFunction;
            if (function != null)
            {
                function.StateChanged -= OnEiStateChanged;
            }

            // The refresh reads the facade's current function, not the sender passed here.
            OnEiStateChanged(function, EventArgs.Empty);
        }

        /// <summary>
        /// 当TDI功能状态改变时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">参数</param>
        private void OnEiStateChanged(object sender, EventArgs e)
        {
            TDIModeFunction function = _tdiFunctionFacade.Function;
            if (function != null && _tdiFunctionFacade.Function.IsEnabled)
            {
                _targetViewModel.IsVisible = function.IsEnabled;
                // Sends IsOpen as "True" or "False" together with Index 1 or 0.
                TargetViewModel.UpdateValue(function.IsOpen.ToString(CultureInfo.InvariantCulture), Index);
            }
            else
            {
                _targetViewModel.IsVisible = false;
            }
        }
    }
}
