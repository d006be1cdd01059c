using System;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.AdditionalFeatures.NeedleEnhance;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// Written from its caller (the touch panel's NeedleEnhance button): switches the live visual's needle
    /// enhancement on and off; the button shows only while the visual has the function.
    /// </summary>
    public class NeedleEnhanceAdapter : IViewModelAdapter
    {
        private readonly NeedleEnhanceFunction _function;
        private NamedViewModelBase _targetViewModel;

        public NeedleEnhanceAdapter(ILiveVisual liveVisual)
        {
            if (null == liveVisual) throw new ArgumentNullException("liveVisual");
            _function = liveVisual.SupportedFunctions.TryGetItem(FunctionIds.LiveNeedleEnhanceFunction) as NeedleEnhanceFunction;
            if (null != _function)
            {
                _function.StateChanged += OnFunctionStateChanged;
            }
        }

        public NamedViewModelBase TargetViewModel
        {
            get { return _targetViewModel; }
            set
            {
                if (_targetViewModel != value)
                {
                    _targetViewModel = value;
                    if (_targetViewModel != null)
                    {
                        _targetViewModel.IsVisible = null != _function;
                        _targetViewModel.UpdateValue(null, Index);
                    }
                }
            }
        }

        public int Index
        {
            get { return (null != _function && _function.IsOpen) ? 1 : 0; }
            set
            {
                if (null == _function)
                {
                    return;
                }
                _function.IsOpen = value > 0;
            }
        }

        private void OnFunctionStateChanged(object sender, EventArgs e)
        {
            if (null != _targetViewModel)
            {
                _targetViewModel.UpdateValue(null, Index);
            }
        }
    }
}
