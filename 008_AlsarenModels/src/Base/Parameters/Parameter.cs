/*
 * Base types for named, typed parameters with change notification and prioritised defaults.
 * ParameterDefaultValue keeps one default per ParameterMetaPriority and treats the entry with the
 * highest Id as the default. ParameterBase holds the meta, name, scope and default information,
 * raises ValueChanging before a change and ValueChanged after it, and consults an optional
 * IValueChangeHandler. Parameter<T> stores the typed value and runs every real change through that
 * veto-then-notify sequence, while SetDefaultInformation fills the defaults and applies the
 * starting value.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.DataManager.Infrastructure;

using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;

using System.ComponentModel;

namespace Alsaren.Models.Base.Parameters
{
    public class ParameterDefaultValue
    {
        private readonly Dictionary<ParameterMetaPriority, object> _priorityValues;
        public Dictionary<ParameterMetaPriority, object> PriorityValues
        {
            get
            {
                return _priorityValues;
            }
        }

        public ParameterDefaultValue()
        {
            _priorityValues = new Dictionary<ParameterMetaPriority, object>();
        }

        public void SetPriorityValue(ParameterMetaPriority priority, object value)
        {
            // Setting a priority that already exists replaces its value, so each priority holds at
            // most one entry.
            if (!_priorityValues.ContainsKey(priority)) _priorityValues.Add(priority, value);
            else _priorityValues[priority] = value;
        }

        public object GetPriorityValue(ParameterMetaPriority priority)
        {
            if (_priorityValues.ContainsKey(priority)) return _priorityValues[priority];
            return null;
        }

        public object GetPreviousPriorityValue(ParameterMetaPriority priority)
        {
            if (_priorityValues.Count <= 1) return null;

            // Picks the entry with the highest Id strictly below the given one. With Ids 1, 3 and
            // 5 and a priority of Id 5, the value stored under 3 is returned; fewer than two
            // entries, or none lower, give null.
            var priorityValuesLowerPriority = _priorityValues.Where(x => x.Key.Id < priority.Id).ToList();
            if (priorityValuesLowerPriority.Count > 0)
            {
                var maxPriorityId = priorityValuesLowerPriority.Max(x => x.Key.Id);

                var previousDefaultValue = priorityValuesLowerPriority.FirstOrDefault(x => x.Key.Id == maxPriorityId);

                if (previousDefaultValue.Value != null)
                    return previousDefaultValue.Value;
            }
            return null;
        }

        public object DefaultValue
        {
            get
            {
                if (_priorityValues.Count > 0)
                {
                    // The effective default is the value under the highest priority Id; with no
                    // entries it is null.
                    var maxPriorityId = _priorityValues.Keys.Max(x => x.Id);

                    var defaultValue = _priorityValues.FirstOrDefault(x => x.Key.Id == maxPriorityId);

                    if (defaultValue.Value != null)
                        return defaultValue.Value;
                }
                return null;
            }
        }

        public void ForceUpdate(object newDefault)
        {
            if (_priorityValues.Count > 0)
            {
                var maxPriorityId = _priorityValues.Keys.Max(x => x.Id);

                var defaultValue = _priorityValues.FirstOrDefault(x => x.Key.Id == maxPriorityId);

                // Overwrites only the highest-priority entry and keeps the lower ones for
                // GetPreviousPriorityValue; does nothing when no priorities exist.
                _priorityValues[defaultValue.Key] = newDefault;
            }
        }
    }

    public abstract class ParameterBase : INamedObject<string>,
                                            INamedObject<RecordParams>,
                                            IModeParameter
    {
        /// <summary>
        /// Optional handler set through IModeParameter. It can veto a change after the
        /// ValueChanging subscribers have run, and it is told of each committed change before the
        /// ValueChanged subscribers.
        /// </summary>
        private IValueChangeHandler _handler;

        public event System.ComponentModel.CancelEventHandler ValueChanging;
        public event EventHandler ValueChanged;

        public abstract int Index { get; set; }

        public abstract string GetAsString();
        public abstract void SetFromString(string textValue);

        public abstract object GetAsObject();
        public abstract void SetFromObject(object newValue);

        public ParameterDefaultValue Default { get; private set; }
        public ParameterMeta Meta { get; private set; }
        public string Name { get; set; }
        public RecordParams NameId
        {
            get { return VName.ToEnum(Name); }
        }
        RecordParams INamedObject<RecordParams>.Name
        {
            get { return NameId; }
        }

        public ParameterScopeEnum Scope
        {
            get;
            private set;
        }

        ParameterScopeEnum IModeParameter.Scope
        {
            get { return Scope; }
            set { Scope = value; }
        }

        public string DefaultValueSections
        {
            get;
            private set;
        }

        public ParameterMetaPriority DefaultValuePriority
        {
            get;
            private set;
        }


        string INamedObject<string>.Name
        {
            get { return Name; }
        }

        public bool ParamValueDirty
        {
            get
            {
                // A value set at a user-defined priority always counts as changed. Otherwise the
                // parameter is dirty only when its text differs from the current default's
                // ToString, compared as exact strings.
                if (DefaultValuePriority is UserDefinedParameterMetaPriority)
                    return true;
                else if (Default != null && Default.DefaultValue != null && GetAsString() != Default.DefaultValue.ToString())
                {
                    Logger.WriteLineVerbose("Jorin debug - Param:{0}, Value:{1}, DefaultValue:{2}", Name, GetAsString(), Default.DefaultValue.ToString()); 
                   return true;
                }
                else return false;
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        protected ParameterBase(ParameterMeta meta)
        {
            Meta = meta;
        }

        public override string ToString()
        {
            return Name;
        }

        void IModeParameter.SetValueChangeHandler(IValueChangeHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Call upon parameter initialization. 
        /// </summary>
        public void SetDefaultInformation(DefaultValueToken token)
        {
            // A null token leaves the defaults, value, priority and section untouched.
            if (token != null)
            {
                try
                {
                    // Double quotes around the token text are stripped before Meta converts it, so
                    // a quoted 5 is converted from 5.
                    object defaultValue = Meta.GetDefault(token.Value.Trim(new[] { '"' }));

                    // A fresh ParameterDefaultValue replaces any earlier one, so repeated calls do
                    // not merge priorities.
                    Default = new ParameterDefaultValue();
                    foreach (var paramPriorityValue in token.ParamPriorityValues)
                    {
                        Default.SetPriorityValue(paramPriorityValue.Priority,  Meta.GetDefault(paramPriorityValue.Value.Trim(new[] { '"' })));
                    }

                    // Applies the starting value through the normal setter, so ValueChanging and
                    // ValueChanged fire, and a vetoing subscriber can keep the old value.
                    SetFromObject(defaultValue);

                    // Priority and section are recorded only after the value is applied. If
                    // anything above throws, the error is logged and these keep their earlier
                    // values, though Default may already have been replaced.
                    DefaultValuePriority = token.Priority;
                    DefaultValueSections = token.Section;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("SetDefaultInformation for {0} failed. ex:{1}", token, ex);
                }
            }
        }


        protected void InvokeValueChanged()
        {
            if (_handler != null)
            {
                _handler.ValueChanged(this);
            }

            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false when any ValueChanging subscriber sets Cancel or when the handler
        /// declines. Subscribers are asked first, and the handler is not consulted once they
        /// cancel.
        /// </summary>
        protected bool InvokeValueChanging()
        {
            if (ValueChanging != null)
            {
                var cancelArgs = new CancelEventArgs();
                ValueChanging(this, cancelArgs);
                if (cancelArgs.Cancel)
                    return false;
            }

            if (_handler != null)
            {
                return _handler.ValueChanging(this);
            }

            return true;
        }
    }

    public abstract class Parameter<T> : ParameterBase
    {
        private T _value;
        /// <summary>
        /// Candidate value exposed through NewValue while ValueChanging runs, so listeners can
        /// inspect the proposed value before it is stored.
        /// </summary>
        private T _newValue;

        protected abstract bool Equals(T value);
        public T Value
        {
            get { return _value; }

            set
            {
                // A value the subclass's Equals judges equal to the current one causes no
                // notifications at all.
                if (!Equals(value))
                {
                    _newValue = value;

                    if (InvokeValueChanging())
                    {
                        _value = value;

                        InvokeValueChanged();
                    }
                    else
                    {
                        // On a veto the candidate is reset to the current value, so NewValue no
                        // longer reports the rejected one.
                        _newValue = _value;
                    }
                }
            }
        }

        public T NewValue
        {
            get
            {
                return _newValue;
            }
        }
        public Parameter(ParameterMeta meta)
            : base(meta)
        {

        }
    }
}
