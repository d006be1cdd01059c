/*
 * Untyped base for parameters. It holds the meta, name, scope and default-value information, and
 * the change plumbing that Parameter<T> calls. A change first asks ValueChanging subscribers and
 * then the handler set through IModeParameter; either can veto, and after the change both are
 * notified. SetDefaultInformation builds per-priority defaults from a token via Meta and applies
 * the main value. ParamValueDirty compares the current text with the top-priority default.
 * Handler, meta, defaults and events are not serialized.
 */
using System;
using System.ComponentModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.Base.Parameters
{
    [Serializable]
    public abstract class ParameterBase : INamedObject<string>, IModeParameter
    {
        [NonSerialized] private IValueChangeHandler _handler;
        [NonSerialized] private ParameterDefaultValue _default;
        [NonSerialized] private readonly ParameterMeta _meta;
        [NonSerialized] private ParameterMetaPriority _defaultValuePriority;

        public abstract int Index { get; set; }
        public abstract string GetAsString();

        public abstract void SetFromString(string textValue);

        public abstract object GetAsObject();

        public abstract void SetFromObject(object newValue);

        [field: NonSerialized]
        public event CancelEventHandler ValueChanging;

        [field: NonSerialized]
        public event EventHandler ValueChanged;

        public ParameterDefaultValue Default { get => _default;
            private set => _default = value; }

        public ParameterMeta Meta => _meta;

        public string Name { get; set; }
        
        public RecordParams NameId()
        {
            return VName.ToEnum(Name);
        }

        public ParameterScopeEnum Scope { get; private set; }

        ParameterScopeEnum IModeParameter.Scope
        {
            get => Scope;
            set => Scope = value;
        }

        public string DefaultValueSections { get; private set; }

        public ParameterMetaPriority DefaultValuePriority { get => _defaultValuePriority;
            private set => _defaultValuePriority = value; }

        string INamedObject<string>.Name => Name;

        /// <summary>
        /// Always true for a user-defined priority. Otherwise it is true only when a default exists
        /// and the texts differ; a BoolParameter holding true against a default of true compares
        /// "True" with "True" and is clean. With no default it is false.
        /// </summary>
        public bool ParamValueDirty
        {
            get
            {
                if (DefaultValuePriority is UserDefinedParameterMetaPriority)
                {
                    return true;
                }
                else
                {
                    if (Default?.DefaultValue != null)
                    {
                        if (GetAsString() != Default.DefaultValue.ToString())
                        {
                            string paramValue = GetAsString();
                            string defaultValue = Default.DefaultValue.ToString();
                            Logger.WriteLineVerbose(
                                "Sam debug - Param:{0}, Value:{1}, DefaultValue:{2}", Name,
                                paramValue, defaultValue);
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The meta is fixed for the parameter's lifetime.
        /// </summary>
        protected ParameterBase(ParameterMeta meta)
        {
            _meta = meta;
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
        /// Does nothing for a null token or token value. Surrounding quotes are trimmed, so "\"5\""
        /// becomes "5". The main value is converted first, so if it is bad, Default stays
        /// untouched. A failing priority value leaves the new Default partly filled and the value
        /// unapplied. Failures are logged, not rethrown.
        /// </summary>
        public void SetDefaultInformation(DefaultValueToken token)
        {
            if ((token != null) && (token.Value != null))
            {
                try
                {
                    object value = Meta.GetDefault(token.Value.Trim(new[] {'"'}));
                    Default = new ParameterDefaultValue();
                    foreach (ParamPriorityValue p in token.ParamPriorityValues)
                    {
                        Default.SetPriorityValue(p.Priority, Meta.GetDefault(p.Value.Trim(new[] {'"'})));
                    }
                    // In the shown subclasses this goes through the Value setter, so change events
                    // fire and a veto can keep the old value.
                    SetFromObject(value);
                    // Priority and section are recorded only after everything above succeeds.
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
            // The handler is notified before event subscribers.
            if (_handler != null)
            {
                _handler.ValueChanged(this);
            }

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected bool InvokeValueChanging()
        {
            // All subscribers run on one CancelEventArgs; if any sets Cancel, the handler is not
            // consulted.
            if (ValueChanging != null)
            {
                var e = new CancelEventArgs();
                ValueChanging(this, e);
                if (e.Cancel)
                    return false;
            }

            if (_handler != null)
            {
                return _handler.ValueChanging(this);
            }

            return true;
        }
    }
}
