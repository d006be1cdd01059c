/*
 * Links a model parameter to a named view model: it pushes the parameter's value list and current
 * display value into the view and maps index changes back to the parameter. Setting the parameter
 * copies its name and metadata, and a metadata change refreshes the step count and calls the
 * OnParamterMetaChanged hook. Attaching a target view model runs that hook and then activates the
 * adapter. Activation subscribes to the parameter's value changes and pushes the current value
 * once, while detaching deactivates and unsubscribes.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.Specifics;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    abstract class ParameterAdapterBase : IViewModelAdapter, IActiveAware, INamedObject<string>
    {
        /// <summary>
        /// Number of steps from the metadata, or -1 when there is none; Index uses it to wrap.
        /// </summary>
        private int parameterMetaSteps = -1;
        private readonly bool _isCycle;
        private ParameterMeta _meta;
        private ParameterBase _parameter;
        private bool _isActive;
        private NamedViewModelBase _targetViewModel;

        public event EventHandler IsActiveChanged;

        protected ParameterAdapterBase(ParameterBase parameter, bool isCycle = true)
        {
            _isCycle = isCycle;
            Parameter = parameter;
        }

        public NamedViewModelBase TargetViewModel
        {
            get
            {
                return _targetViewModel;
            }
            set
            {
                // Reassigning the same target does nothing, so the values are not reloaded.
                if (!ReferenceEquals(_targetViewModel, value))
                {
                    _targetViewModel = value;
                    if (_targetViewModel != null)
                    {
                        // The value list is loaded before activation pushes the selected value, so
                        // the index refers to a filled list.
                        OnParamterMetaChanged();
                        IsActive = true;
                    }
                    else
                    {
                        IsActive = false;
                    }
                }
            }
        }

        public virtual int Index
        {
            get { return _parameter.Index; }
            set
            {
                // Cycling wraps one step past either end: with 5 steps, 5 becomes 0, 6 becomes 1
                // and -1 becomes 4.
                if (_isCycle)
                {
                    if (value >= parameterMetaSteps)
                    {
                        _parameter.Index = (value - parameterMetaSteps);
                    }
                    else if (value < 0)
                    {
                        _parameter.Index = (parameterMetaSteps + value);
                    }
                    else
                    {
                        _parameter.Index = value;
                    }
                }
                else
                {
                    _parameter.Index = value;
                }
            }
        }

        protected ParameterMeta Meta
        {
            get { return _meta; }
            private set
            {
                if (ReferenceEquals(_meta, value))
                {
                    return;
                }
                _meta = value;

                if (_meta != null)
                {
                    // The step count is read once for each metadata change.
                    parameterMetaSteps = _meta.GetSteps();
                }
                else
                {
                    parameterMetaSteps = -1;
                }
                OnParamterMetaChanged();
            }
        }

        public string Name { get; private set; }

        protected ParameterBase Parameter
        {
            get { return _parameter; }
            private set
            {
                if (!ReferenceEquals(_parameter, value))
                {
                    _parameter = value;
                    // Name and Meta are read from the parameter, so it must be non-null.
                    Name = _parameter.Name;
                    Meta = _parameter.Meta;
                }
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Setting the same value returns early, so the value-changed handler is added or
                // removed only on a real transition.
                if(_isActive == value)
                {
                    return;
                }

                _isActive = value;
                // The virtual hook runs before the IsActiveChanged event, so listeners see the
                // subscription already updated.
                OnIsActiveChanged();
                OnIsActiveChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnParamterValueChanged(object sender, EventArgs e)
        {
            if (Parameter != null)
            {
                // Sends the parameter's display string together with the current Index.
                TargetViewModel.UpdateValue(UIParamMeta.GetDisplayValue(null, Parameter), Index);
            }
        }

        protected virtual void OnParamterMetaChanged()
        {
            
        }

        public override string ToString()
        {
            return string.Format("{0}: Param:{1}, CurrentIndex:{2}", Name, Parameter, Index);
        }

        protected virtual void OnIsActiveChanged()
        {
            if (IsActive)
            {
                _parameter.ValueChanged += OnParamterValueChanged;
                // Pushing once right after subscribing shows the current value without waiting for
                // a change.
                OnParamterValueChanged(_parameter, EventArgs.Empty);
            }
            else
            {
                _parameter.ValueChanged -= OnParamterValueChanged;
            }
        }

        private void OnIsActiveChanged(EventArgs e)
        {
            if(IsActiveChanged != null)
            {
                IsActiveChanged(this, e);
            }
        }
    }
}
