/*
 * Binds a switch to the VTissue function of a live visual. The function is looked up once in the
 * constructor; if it is missing, attaching a view model hides it, Index reads 0 and writes are
 * dropped. Writing Index updates the control and the function's IsVTissueOn, hooking StateChanged
 * when turning on and unhooking it when turning off. While hooked, a cancelled or completed run
 * sends the function's current on state back to the control at position 0.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System.Globalization;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.AdditionalFeatures;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Infrastructure.ViewModelAdapters;

    /// <summary>
    /// 控制V组织功能的开启的Adapter。
    /// </summary>
    internal class VTissueFunctionAdapter : IViewModelAdapter
    {
        /// <summary>
        /// V组织对比功能类。
        /// </summary>
        private readonly VTissueFunction _vTissueFunction;

        /// <summary>
        ///   绑定的ViewModel.
        /// </summary>
        private NamedViewModelBase _targetViewModel;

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
                // No event is hooked when attaching; the subscription follows Index writes
                // instead.
                _targetViewModel = value;
                if (_vTissueFunction == null && _targetViewModel != null)
                {
                    _targetViewModel.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// 获取或设置 V组织 的可用与否。
        /// </summary>
        public int Index
        {
            get { return _vTissueFunction != null && _vTissueFunction.IsVTissueOn ? 1 : 0; }
            set
            {
                if (_vTissueFunction == null)
                {
                    return;
                }

                if (value > 0)
                {
                    _vTissueFunction.StateChanged += VTissueFunctionStateChanged;
                }
                else
                {
                    _vTissueFunction.StateChanged -= VTissueFunctionStateChanged;
                }

                // The control is updated before the function, and the written value serves both as
                // text and as index; for example, 1 gives "1" at index 1.
                _targetViewModel.UpdateValue(value.ToString(CultureInfo.InvariantCulture), value);
                _vTissueFunction.IsVTissueOn = value > 0;
            }
        }

        /// <summary>
        /// 初始化 VTissueFunctionAdapter 新实例。
        /// </summary>
        /// <param name="liveVisual">
        ///   liveVisual。
        /// </param>
        public VTissueFunctionAdapter(ILiveVisual liveVisual)
        {
            _vTissueFunction = liveVisual.SupportedFunctions.TryGetItem("VTissue") as VTissueFunction;
        }

        private void VTissueFunctionStateChanged(object sender, System.EventArgs eventArgs)
        {
            // Only the end of a run, cancelled or completed, is passed on; other state changes
            // leave the control as it is.
            if (_vTissueFunction.IsCancelled || _vTissueFunction.IsCompleted)
            {
                _targetViewModel.UpdateValue(_vTissueFunction.IsVTissueOn.ToString(CultureInfo.InvariantCulture), 0);
            }
        }
    }
}
