/*
 * Base class that binds one mode parameter, described by a UIParamMeta, to a touch-panel view
 * model. Update looks up the parameter, and an optional info parameter named by the UI meta, in
 * the given mode. The Parameter and InfoParameter setters move ValueChanged subscriptions and push
 * the display text to TargetViewModel through OnParamterValueChanged. Writes to Index pass through
 * the UI meta's reverse and cyclic rules before reaching the parameter via UpdateIndex.
 * TargetViewModel must be set before Update is called, and subclasses hook in through the virtual
 * methods and ValuesCount.
 */
using System;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// Parameter Adapter base class.
    /// </summary>
    public abstract class ParameterAdapterBase : IViewModelAdapter, INamedObject<string>, IAccAdapter
    {
        #region Private fields

        /// <summary>
        /// The paramter meta instance
        /// </summary>
        private ParameterMeta _meta;

        /// <summary>
        /// The target paramter object.
        /// </summary>
        private ParameterBase _parameter;

        /// <summary>
        /// The info paramter object.
        /// </summary>
        private ParameterBase _infoParameter;

        /// <summary>
        /// The user interface paramter meta instance.
        /// </summary>
        private UIParamMeta _uiParamMeta;

        /// <summary>
        /// The mode instance
        /// </summary>
        private IMode _mode;

        #endregion

        #region Implements INamedObject<string>

        /// <summary>
        /// Gets parameter adapter name.
        /// </summary>
        public string Name { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets target view model instance.
        /// </summary>
        public NamedViewModelBase TargetViewModel { get; set; }

        /// <summary>
        /// Gets or sets parameter index for this adapter.
        /// </summary>
        public virtual int Index
        {
            get
            {
                return this._parameter.Index;
            }
            set
            {
                // Writes made before Update has bound a parameter are logged and dropped.
                if (this._parameter == null)
                {
                    Logger.WriteLineWarning("No parameters connected. Ignored");
                    return;
                }
             
                var newIndex = value;
                if (this.UIParamMeta != null)
                {
                    // Turns the requested value into a step from the current index, inverted when
                    // ReverseOrder is set. Without wrapping the result is the value itself, or
                    // 2×current−value when reversed. For example, current 2 and value 3 give 3, or
                    // 1 when reversed.
                    var delta = this.UIParamMeta.ReverseOrder ? (this._parameter.Index - value) : (value - this._parameter.Index);
                    newIndex = this._parameter.Index + delta;
                    if (this.UIParamMeta.IsCyclic && this.ValuesCount > 0)
                    {
                        // Wraps a single step past either end into 0..ValuesCount−1. For example,
                        // with 5 values, 5 becomes 0 and −1 becomes 4; a ValuesCount of 0 turns
                        // wrapping off.
                        newIndex = (newIndex + this.ValuesCount) % this.ValuesCount;
                    }
                }
              
                // Goes through the virtual UpdateIndex, so subclasses can change how the index is
                // applied.
                this.UpdateIndex(this._parameter, newIndex);
            }
        }

        /// <summary>
        /// Gets acceleration factor.
        /// </summary>
        public float AccFactor
        {
            // Without a UI meta, acceleration uses a factor of 1 and 0 intervals.
            get { return (null != this.UIParamMeta) ? this.UIParamMeta.AccFactor : 1; }
        }

        /// <summary>
        /// Gets acceleration intervals.
        /// </summary>
        public int AccIntervals
        {
            get { return (null != this.UIParamMeta) ? this.UIParamMeta.AccIntervals : 0; }
        }

        /// <summary>
        /// Gets or sets parameter meta.
        /// </summary>
        protected ParameterMeta Meta
        {
            get
            {
                return this._meta;
            }
            private set
            {
                if (this._meta != value)
                {
                    this._meta = value;
                    this.OnParamterMetaChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets parameter.
        /// </summary>
        protected ParameterBase Parameter
        {
            get
            {
                return this._parameter;
            }
            set
            {
                if (this._parameter != value)
                {
                    if (null != this._parameter)
                    {
                        this._parameter.ValueChanged -= this.OnParamterValueChanged;
                    }

                    // Stored before Meta is assigned, so OnParamterMetaChanged overrides already
                    // see the new parameter through Parameter.
                    this._parameter = value;

                    try
                    {
                        Meta = (null != value) ? value.Meta : null;
                    }
                    catch
                    {
                        // Any exception from reading the meta or from OnParamterMetaChanged
                        // (FloatParameterAdapter throws for a non-range meta) leaves no parameter
                        // bound. Nothing is then subscribed below, and the refresh does nothing.
                        this._parameter = null;
                    }
                    // Refreshes the display once before subscribing, so the control shows the new
                    // parameter's value immediately.
                    this.OnParamterValueChanged(null, null);

                    if (null != this._parameter)
                    {
                        this._parameter.ValueChanged += this.OnParamterValueChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets info parameter.
        /// </summary>
        protected ParameterBase InfoParameter
        {
            get
            {
                return this._infoParameter;
            }
            set
            {
                if (this._infoParameter != value)
                {
                    if (null != this._infoParameter)
                    {
                        this._infoParameter.ValueChanged -= this.OnParamterValueChanged;
                    }

                    this._infoParameter = value;
                    // Info parameter changes trigger the same refresh, because the displayed text
                    // comes from the info parameter whenever one is set.
                    this.OnParamterValueChanged(null, null);

                    if (null != this._infoParameter)
                    {
                        this._infoParameter.ValueChanged += this.OnParamterValueChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets <see cref="UIParamMeta"/> instance.
        /// </summary>
        public UIParamMeta UIParamMeta
        {
            get
            {
                return this._uiParamMeta;
            }
            protected set
            {
                if (this._uiParamMeta != value)
                {
                    this._uiParamMeta = value;
                    this.OnUIParamMetaChanged();
                }
            }
        }

        /// <summary>
        /// Gets mode instance.
        /// </summary>
        public IMode Mode
        {
            get { return this._mode; }
        }

        #endregion

        #region Update process

        /// <summary>
        /// Updates info for this adapter.
        /// </summary>
        /// <param name="mode">Target mode instance</param>
        /// <param name="uiParamMeta">User interface paramter meta instance</param>
        public virtual void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            // Update needs a target view model, because the Parameter setter pushes values to it
            // straight away.
            if (this.TargetViewModel == null)
            {
                Logger.WriteLineError("Can't update ParameterAdapterBase with null  HostViewModel.");
                throw new InvalidOperationException("Can't update ParameterAdapterBase with null  HostViewModel.");
            }

            // The UI meta and mode are stored before the parameter, so the refresh triggered by
            // the Parameter setter formats with them.
            this.UIParamMeta = uiParamMeta;
            this._mode = mode;
            if (this._mode != null && uiParamMeta != null)
            {
                // Clears the previous info parameter first, so the refresh from the Parameter
                // setter does not show a stale info value from the earlier binding.
                this.InfoParameter = null;
                // A parameter id missing from the mode yields null, which leaves the adapter
                // unbound.
                this.Parameter = mode.Parameters.TryGetItem(VName.ToEnum(uiParamMeta.ParamId));
              
                if (!string.IsNullOrEmpty(uiParamMeta.Info))
                {
                    // When Info names another UI meta, that meta's parameter becomes the info
                    // parameter; it is fetched with the indexer rather than TryGetItem.
                    var info = mode.Meta.UiParamMetas.TryGetItem(uiParamMeta.Info);
                    uiParamMeta = info;
                    this.InfoParameter = this._mode.Parameters[VName.ToEnum(uiParamMeta.ParamId)];
                }
                else
                {
                    this.InfoParameter = null;
                }
            }
            else
            {
                // A null mode or UI meta unbinds both parameters.
                this.Parameter = null;
                this.InfoParameter = null;
            }
        }

        #endregion

        #region Value convertion

        /// <summary>
        /// Updates index.
        /// </summary>
        /// <param name="parameter">Peparameter object</param>
        /// <param name="index">current index for paramter</param>
        protected virtual void UpdateIndex(ParameterBase parameter, int index)
        {
            parameter.Index = index;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when paramter value changed.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        protected virtual void OnParamterValueChanged(object sender, EventArgs e)
        {
            if (null != Parameter)
            {
                var uiParamMeta = UIParamMeta;
                var parameter = Parameter;
                if (_infoParameter != null)
                {
                    parameter = _infoParameter;
                    // With an info parameter, its own UI meta is found by matching ParamId against
                    // the info parameter's name, and First throws if no such meta exists. The
                    // index sent is still that of the main parameter.
                    uiParamMeta = _mode.Meta.UiParamMetas.First(match => match.ParamId == _infoParameter.Name);
                }
                var value = UIParamMeta.GetDisplayValue(uiParamMeta, parameter);
                this.TargetViewModel.UpdateValue(value, this.Index);
            }
        }

        protected virtual void OnParamterMetaChanged()
        {
        }

        protected virtual void OnUIParamMetaChanged()
        {
        }

        #endregion
        protected ParameterAdapterBase(RecordParams parameterId)
        {
            this.Name = VName.ToDesc(parameterId);
        }

        /// <summary>
        /// Number of values the control offers, set by subclasses such as FloatParameterAdapter.
        /// While it is 0, Index writes never wrap.
        /// </summary>
        protected int ValuesCount = 0;

        private bool _debugParamAdapter = true;

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}: Param:{1}, UiMeta:{2}, CurrentIndex:{3}",
                                 Name, Parameter, UIParamMeta, Index);
        }
    }
}
