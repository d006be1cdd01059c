/*
 * Defines the common base of measured values: a name, three description texts, a worksheet flag
 * and five formatted strings that subclasses fill in OnUpdating. Changing a description, or Value
 * in ValueBase<T>, raises that change's own event and then calls OnUpdated. OnUpdated rebuilds the
 * strings and raises Updated unless LockOnUpdate has paused the breaker. Serialize and Initailize
 * handle the shared attributes of a MeasuredValue element, and subclasses extend both with their
 * own fields.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Results
{
    public abstract class ValueBase : ISerializableData, INamedObject<string>
    {
        private string _description;
        /// <summary>
        /// Holds the pause state that OnUpdated checks, and is given OnUpdated itself as its
        /// callback.
        /// </summary>
        private readonly Alsaren.Models.Base.Utilities.ProcessingBreaker _updateBreaker;
        private string _additinalDescription;
        private string _briefDescription;

        protected ValueBase(string id)
            : this()
        {
            // The parameterless constructor runs first and already sets the flag; this one adds
            // the name.
            WorksheetAffinity = true;
            Name = id;
        }

        protected ValueBase()
        {
            WorksheetAffinity = true;
            // Five empty strings are added up front because subclasses assign slots 0 to 4 by
            // index and never add entries.
            InnerFormatedValues = new NotificationList<string>(null, 4) { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            this._updateBreaker = new Alsaren.Models.Base.Utilities.ProcessingBreaker(OnUpdated);
        }

        public bool WorksheetAffinity { get; set; }
        public string Description
        {
            get { return _description; }
            set
            {
                // string.Equals is ordinal and treats null and empty as different, so changing
                // null to an empty string still raises the event and an update.
                if (!string.Equals(value, _description))
                {
                    _description = value;
                    OnDescriptionChanged();
                }
            }
        }
        
        public string AdditinalDescription
        {
            get { return _additinalDescription; }
            set
            {
                if (!string.Equals(_additinalDescription, value))
                {
                    _additinalDescription = value;
                    OnAdditionalDescriptionChanged();
                }
            }
        }

        public string BriefDescription
        {
            get { return _briefDescription; }
            set
            {
                if (!string.Equals(_briefDescription, value))
                {
                    _briefDescription = value;
                    OnBriefDescriptionChanged();
                }
            }
        }

        public event EventHandler DescriptionChanged;

        public event EventHandler AdditionalDescriptionChanged;

        public event EventHandler BriefDescriptionChanged;

        public event EventHandler ValueChanged;

        public event EventHandler Updated;

        public string Name { get; private set; }

        public abstract Unit OutputUnit { get; }

        /// <summary>
        /// Callers get a read-only view of the same list that subclasses write through
        /// InnerFormatedValues.
        /// </summary>
        public IReadableList<string> FormatedValues { get { return InnerFormatedValues; } }

        protected NotificationList<string> InnerFormatedValues { get; private set; }

        public virtual string TypeName { get { return "Measure.ValueBase"; } }

        protected abstract void OnUpdating();

        protected void OnUpdated()
        {
            // While paused, changes still raise their own events, but the strings are not rebuilt
            // and Updated is not raised.
            if (!_updateBreaker.Paused)
            {
                // OnUpdating runs before Updated is raised, so listeners read the rebuilt strings.
                OnUpdating();
                if (this.Updated != null)
                    this.Updated(this, EventArgs.Empty);
            }
        }

        private void OnDescriptionChanged()
        {
            if (this.DescriptionChanged != null)
                this.DescriptionChanged(this, EventArgs.Empty);

            this.OnUpdated();
        }

        private void OnAdditionalDescriptionChanged()
        {
            if (null != AdditionalDescriptionChanged)
            {
                AdditionalDescriptionChanged(this, EventArgs.Empty);
            }
            this.OnUpdated();
        }

        private void OnBriefDescriptionChanged()
        {
            if (null != BriefDescriptionChanged)
            {
                BriefDescriptionChanged(this, EventArgs.Empty);
            }
            this.OnUpdated();
        }

        protected void OnValueChanged()
        {
            if (this.ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);

            this.OnUpdated();
        }

        public virtual XmlElement Serialize(XmlDocument xmlDoc)
        {
            // Description and WorksheetAffinity are always written, the additional and brief
            // descriptions only when non-empty, so Initailize must cope with their absence.
            var element = xmlDoc.CreateElement("MeasuredValue");

            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", this.TypeName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Name", this.Name));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", this.Description));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "WorksheetAffinity", this.WorksheetAffinity));
            if (!string.IsNullOrEmpty(this.AdditinalDescription))
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "AdditinalDescription", this.AdditinalDescription));
            }
            if (!string.IsNullOrEmpty(this.BriefDescription))
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BriefDescription", this.BriefDescription));
            }
            return element;
        }

        public virtual void Initailize(XmlElement xmlElement, object context)
        {
            this.Name = SerializeHelper.ParseAttributeValue<string>(xmlElement, "Name");
            this.Description = SerializeHelper.ParseAttributeValue<string>(xmlElement, "Description");
            this.AdditinalDescription = SerializeHelper.ParseAttributeValue<string>(xmlElement, "AdditinalDescription");
            this.BriefDescription = SerializeHelper.ParseAttributeValue<string>(xmlElement, "BriefDescription");
            // A missing WorksheetAffinity attribute defaults to true, matching the constructors.
            this.WorksheetAffinity = SerializeHelper.ParseAttributeValue<bool>(xmlElement, "WorksheetAffinity",true);
        }

        public abstract ValueBase Clone();

        /// <summary>
        /// To lock the OnUpdated callback, because values may change more than once and each change will trigger Updating method to compute things
        /// So we can lock it and manully unlock it, and the callback will only be executed once.
        /// </summary>
        /// <returns></returns>
        internal IDisposable LockOnUpdate()
        {
            return _updateBreaker.PauseProcessing();
        }
    }

    public abstract class ValueBase<T> : ValueBase
    {
        private T _value;

        protected ValueBase(string id)
            : base(id)
        {

        }

        protected ValueBase()
        {

        }

        protected abstract bool OnValueChanging(T value);

        public T Value
        {
            get { return this._value; }
            set
            {
                if (!this.Equals(value))
                {
                    // OnValueChanging can veto a value; only an accepted value is stored and
                    // announced through ValueChanged and OnUpdated.
                    if (OnValueChanging(value))
                    {
                        this._value = value;
                        OnValueChanged();
                    }
                }
            }
        }
    }
}
