/*
 * Binds a switch to the tissue or flow side of the TView function found among a live visual's
 * supported functions. The side is fixed by the mode type given to the constructor: Tissue selects
 * TissueTViewOn, and any other mode selects FlowTViewOn. While a target view model is attached,
 * the adapter listens to TViewStateChanged and pushes the on state to it. Writing Index sets that
 * side and raises IsOnChanged.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using System.Globalization;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Infrastructure.ViewModelAdapters;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Models.TView;

    /// <summary>
    /// 控制TView功能的开启的Adapter。
    /// </summary>
    internal class TViewFunctionAdapter : IViewModelAdapter
    {
        /// <summary>
        /// TView的功能类。
        /// </summary>
        private readonly TViewFunction _function;

        /// <summary>
        /// Chooses the tissue or flow flag in every read and write.
        /// </summary>
        private readonly ModeTypeEnum _modeType;

        /// <summary>
        ///   绑定的ViewModel.
        /// </summary>
        private NamedViewModelBase _targetViewModel;

        /// <summary>
        /// Public delegate field raised after each Index write; its sender argument carries the new
        /// on/off bool rather than this adapter.
        /// </summary>
        public EventHandler IsOnChanged;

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
                    if (_targetViewModel != null)
                    {
                        _function.TViewStateChanged -= OnTViewStateChanged;
                    }

                    _targetViewModel = value;

                    if (_targetViewModel != null)
                    {
                        _function.TViewStateChanged += OnTViewStateChanged;
                        // Pushes the current state right after attaching, so the control starts in
                        // sync.
                        OnTViewStateChanged(null, new TViewStateChangeEventArgs(_modeType));
                    }
                }
            }
        }

        private void OnTViewStateChanged(object sender, TViewStateChangeEventArgs e)
        {
            // The on state is this adapter's own mode's, as Index below is, whichever mode the
            // event concerns.
            bool on = _modeType == ModeTypeEnum.Tissue ? _function.TissueTViewOn : _function.FlowTViewOn;
            TargetViewModel.UpdateValue(on.ToString(CultureInfo.InvariantCulture), Index);
        }

        /// <summary>
        /// 获取或设置 TView 的可用与否。
        /// </summary>
        public int Index
        {
            get
            {
                var on = _modeType == ModeTypeEnum.Tissue ? _function.TissueTViewOn : _function.FlowTViewOn;
                return on ? 1 : 0;
            }

            set
            {
                // Any value above 0 counts as on; for example, Index = 2 turns this side on and
                // raises IsOnChanged with true.
                if (_modeType == ModeTypeEnum.Tissue)
                {
                    _function.TissueTViewOn = value > 0;
                }
                else
                {
                    _function.FlowTViewOn = value > 0;
                }

                var handler = IsOnChanged;
                if (handler != null) handler(value > 0, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 初始化 TViewFunctionAdapter 新实例。
        /// </summary>
        /// <param name="liveVisual">
        ///   liveVisual。
        /// </param>
        /// <param name="modeType">
        ///   TView Fucntion 的ModeType。
        /// </param>
        public TViewFunctionAdapter(ILiveVisual liveVisual, ModeTypeEnum modeType)
        {
            // The lookup result is cast with as, so a result that is not a TViewFunction leaves
            // _function null.
            _function = liveVisual.SupportedFunctions.TryGetItem("TViewFunction") as TViewFunction;
            _modeType = modeType;
        }
    }
}
