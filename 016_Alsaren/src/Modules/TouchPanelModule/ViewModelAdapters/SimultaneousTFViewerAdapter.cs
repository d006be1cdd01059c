namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.AdditionalFeatures;
    using Alsaren.Models.Base;
    using Alsaren.Infrastructure.ViewModelAdapters;
    using Alsaren.Infrastructure;

    /// <summary>
    /// 同时显示的 TF 曲线管理适配器。
    /// </summary>
    public class SimultaneousTFViewerAdapter : IViewModelAdapter
    {
        /// <summary>
        /// 目前 SimultaneousTFViewer 的 FunctionFacade。
        /// </summary>
        private readonly FunctionFacade<SimultaneousTFViewer> _simultaneousTFViewerFacade;

        /// <summary>
        /// 目标的 NamedViewModelBase。
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        /// <summary>
        /// 初始化 SimultaneousTFViewerAdapter 新实例。
        /// </summary>
        public SimultaneousTFViewerAdapter()
        {
            // The facade calls OnRegisterFlowSyncDisplayFunctionEvents whenever the underlying
            // function instance is swapped.
            _simultaneousTFViewerFacade = new FunctionFacade<SimultaneousTFViewer>("B+CF simultaneously", OnRegisterFlowSyncDisplayFunctionEvents);
        }

        /// <summary>
        /// 获取或设置值。
        /// </summary>
        public int Index
        {
           get
            {
                // With no function the switch reads as off (0), and writes are ignored.
                if (_simultaneousTFViewerFacade.Function == null)
                {
                    return 0;
                }

                return _simultaneousTFViewerFacade.Function.Running ? 1 : 0;
            }

            set
            {
                if (_simultaneousTFViewerFacade.Function == null)
                {
                    return;
                }

                // Any positive index turns the viewer on; zero or a negative index turns it off.
                _simultaneousTFViewerFacade.Function.Running = value > 0;
            }
        }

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
                if (_targetViewModel != value)
                {
                    // Deactivate for the old target before switching, so the facade is never left
                    // active twice.
                    if (_targetViewModel != null)
                    {
                        _simultaneousTFViewerFacade.DeActivate();
                    }

                    _targetViewModel = value;

                    if (_targetViewModel != null)
                    {
                        _simultaneousTFViewerFacade.Activate();
                        // Visibility is set at once because Activate does not necessarily raise a
                        // function change.
                        _targetViewModel.IsVisible = _simultaneousTFViewerFacade.Function != null && _simultaneousTFViewerFacade.Function.Enabled;
                    }
                }
            }
        }

        /// <summary>
        /// 绑定 Flow 是否同时显示 TF 功能的方法。
        /// </summary>
        /// <param name="args">
        ///   参数值。
        /// </param>
        private void OnRegisterFlowSyncDisplayFunctionEvents(FunctionChangedArgs<SimultaneousTFViewer> args)
        {
            SimultaneousTFViewer simultaneousTfViewer = args.NewFunction;
            if (simultaneousTfViewer != null)
            {
                // Subscribe to the new instance and unsubscribe from the old one, so only the
                // current function drives the control.
                simultaneousTfViewer.StateChanged += OnStateChanged;
            }

            simultaneousTfViewer = args.OldFunction;
            if (simultaneousTfViewer != null)
            {
                simultaneousTfViewer.StateChanged -= OnStateChanged;
            }

            // Refreshes the control after every swap, including a swap to null. TargetViewModel
            // may be null here; OnStateChanged skips it while no control is attached.
            OnStateChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// 处理 Flow 同时显示 TF 图. 
        /// </summary>
        /// <param name="sender">
        ///    发送源
        /// </param>
        /// <param name="e">
        ///    参数。
        /// </param>
        private void OnStateChanged(object sender, EventArgs e)
        {
            if (TargetViewModel == null)
            {
                return;
            }
            TargetViewModel.IsVisible = _simultaneousTFViewerFacade.Function != null && _simultaneousTFViewerFacade.Function.Enabled;
            TargetViewModel.UpdateValue(null, Index);
        }
    }
}
