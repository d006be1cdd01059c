/*
 * Drives the biopsy selector view model from a visual's BiopsyFunction. The function's meta events
 * refresh the choice list, description and visibility, and its state events refresh the selected
 * biopsy. Index writes go back to the function with wrap-around.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Functions;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class BiopsyFunctionAdapter : IViewModelAdapter
    {
        public BiopsyFunctionAdapter(IVisual visual)
        {
            // A visual without a BiopsyFunction under "Biopsy" is rejected at construction.
            var f = visual.SupportedFunctions.TryGetItem("Biopsy") as BiopsyFunction;
            if (f == null) throw new ArgumentNullException("function");
            _function = f;
            _visual = visual;
        }

        private readonly BiopsyFunction _function;
        private readonly IVisual _visual;


        public NamedViewModelBase TargetViewModel
        {
            get { return _targetViewModel; }
            set
            {
                // Handlers live only while a target is set and move when it changes. On attach,
                // meta is pushed before state, so the choice list is loaded before the current
                // biopsy is selected in it.
                if (!ReferenceEquals(_targetViewModel, value))
                {
                    if (_targetViewModel != null)
                    {
                        _function.StateChanged -= OnStateChanged;
                        _function.BiopsyMetaChanged -= OnMetaChanged;
                    }
                    _targetViewModel = value;
                    if (_targetViewModel != null)
                    {
                        _function.StateChanged += OnStateChanged;
                        _function.BiopsyMetaChanged += OnMetaChanged;
                        
                        OnMetaChanged(_function,EventArgs.Empty);
                        OnStateChanged(_function, EventArgs.Empty);
                    }
                }
            }
        }

        private void OnMetaChanged(object sender, EventArgs e)
        {
            TargetViewModel.IsVisible = _function.IsBiopsyEnable;
            TargetViewModel.Description = _function.BiopsyDescription;
            TargetViewModel.UpdateValues(_function.CurrentBiopsies.ToArray());
        }

        public int Index
        {
            get { return _function.CurrentBiopsyIndex; }
            set
            {
                //增加 value 是否能够轮回的判定条件
                if (_isCyclic)
                {
                    // Wraps by one length; with 3 biopsies, 3 becomes 0 and -1 becomes 2, so
                    // stepping past either end cycles.
                    int length = _function.CurrentBiopsies.Count;
                    if (value >= _function.CurrentBiopsies.Count)
                        value -= length;
                    else if (value < 0)
                        value = length + value;
                }
                _function.CurrentBiopsyIndex = value;
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Selects the function's current biopsy at its current index.
            TargetViewModel.UpdateValue(_function.CurrentBiopsy, Index);
        }

        private NamedViewModelBase _targetViewModel;
        /// <summary>
        /// Starts true, which turns on the wrap in the Index setter.
        /// </summary>
        private bool _isCyclic = true;
    }
}
