/*
 * Models a parameter category with an id, description, preferred flag, level and a list of default
 * value tokens, and can write its edits back to the meta it was built from. Setters raise
 * PropertiesChanged only on a real change and only while neither a breaker nor a transaction scope
 * is open; both scopes are counters, so they nest. A breaker silences PropertiesChanged for as
 * long as it is open, while a transaction holds it back and raises it once when the outermost one
 * is disposed. DescriptionChanged and IsPreferredChanged fire on every change whatever scope is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategory
    {
        private string _description;
        private string _id;
        private readonly NotificationList<DefaultValueToken> _defaultValues = new NotificationList<DefaultValueToken>();
        private bool _isPreferred;
        private ParamCategoryLevel _level;

        /// <summary>
        /// Each opened scope adds one here and its Dispose takes one away, so a scope that is never
        /// disposed keeps PropertiesChanged suppressed for good.
        /// </summary>
        protected int PropertiesChangedBreakerLevel = 0;
        protected int PropertiesChangedTranscationLevel = 0;

        public event EventHandler DescriptionChanged;
        public event EventHandler IsPreferredChanged;
        public event EventHandler PropertiesChanged;

        /// <summary>
        /// Not taken from the meta; GetFactoryDefaultContainer and CreateCategory assign it after
        /// construction.
        /// </summary>
        public string ModeName { get; set; }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    if(PropertiesChangedTranscationLevel == 0 && PropertiesChangedBreakerLevel == 0)
                    {
                        OnPropertiesChanged();
                    }
                    
                    // Raised after PropertiesChanged, and also inside a breaker or transaction.
                    OnDescriptionChanged();
                }
            }
        }

        /// <summary>
        /// Id and Level raise only PropertiesChanged; they have no event of their own.
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if(_id != value)
                {
                    _id = value;
                    if (PropertiesChangedTranscationLevel == 0 && PropertiesChangedBreakerLevel == 0)
                    {
                        OnPropertiesChanged();
                    }
                }
            }
        }

        public bool IsPreferred
        {
            get
            {
                return _isPreferred;
            }
            set
            {
                if(_isPreferred != value)
                {
                    _isPreferred = value;

                    if (PropertiesChangedTranscationLevel == 0 && PropertiesChangedBreakerLevel == 0)
                    {
                        OnPropertiesChanged();
                    }
                    OnIsPreferredChanged();
                }
               
            }
        }

        public ParamCategoryLevel Level
        {
            get
            {
                return _level;
            }
            set
            {
                if(_level!= value)
                {
                    _level = value;
                    if (PropertiesChangedTranscationLevel == 0 && PropertiesChangedBreakerLevel == 0)
                    {
                        OnPropertiesChanged();
                    }
                   
                }
            }
        }
        public IReadableList<DefaultValueToken> DefaultValues => _defaultValues;
      
        public ParamCategoryMeta ParamCategoryMeta { get; protected set; }

        /// <summary>
        /// The breaker keeps the initial copy from the meta from raising PropertiesChanged; with a
        /// null meta the category starts with null Id and Description, false IsPreferred and the
        /// default Level.
        /// </summary>
        public ParamCategory(ParamCategoryMeta paramCategoryMeta)
        {
            PropertiesChangedBreakerLevel = 0;
            PropertiesChangedTranscationLevel = 0;
            ParamCategoryMeta = paramCategoryMeta;
            using (CreatePropertiesChangedBreaker())
            {
                if (ParamCategoryMeta != null)
                {
                    Id = ParamCategoryMeta.Id;
                    Description = ParamCategoryMeta.Description;
                    IsPreferred = ParamCategoryMeta.IsPreferred;
                    Level = ParamCategoryMeta.Level;
                }
            }
        }

        protected virtual void OnIsPreferredChanged()
        {
            IsPreferredChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDescriptionChanged()
        {
            DescriptionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertiesChanged()
        {
            PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return string.Format("#Id:{0} #ModeName:{1} #Name:{2}", Id, ModeName, Description);
        }

        /// <summary>
        /// Deep-copies the meta through its own Clone, then copies the current values over it
        /// inside a breaker, since they may differ from the meta after edits. The result is a plain
        /// ParamCategory unless a subclass overrides this, and ModeName and the default values are
        /// not carried over.
        /// </summary>
        public virtual ParamCategory Clone()
        {
            ParamCategoryMeta paramCategoryMeta = null;
            if (ParamCategoryMeta != null)
            {
                paramCategoryMeta = ParamCategoryMeta.Clone();
            }

            ParamCategory category = new ParamCategory(paramCategoryMeta);
            using (category.CreatePropertiesChangedBreaker())
            {
                category.Id = Id;
                category.Description = Description;
                category.IsPreferred = IsPreferred;
                category.Level = Level;
            }
           

            return category;
        }

        /// <summary>
        /// Meant for a using block: changes inside it are reported as a single PropertiesChanged
        /// when the outermost transaction ends, even if nothing changed.
        /// </summary>
        public IDisposable CreatePropertiesChangedTranscation()
        {
            return new ParamCategoryPropertiesChangedTranscation(this);
        }

        /// <summary>
        /// Meant for a using block: property changes inside it raise no PropertiesChanged, neither
        /// now nor later.
        /// </summary>
        public IDisposable CreatePropertiesChangedBreaker()
        {
            return new ParamCategoryPropertiesChangedBreaker(this);
        }

        private class ParamCategoryPropertiesChangedBreaker : IDisposable
        {
            private readonly ParamCategory _owner;

            public ParamCategoryPropertiesChangedBreaker(ParamCategory owner)
            {
                _owner = owner;
                _owner.PropertiesChangedBreakerLevel++;
            }
            public void Dispose()
            {
                _owner.PropertiesChangedBreakerLevel--;
            }
        }


        private class ParamCategoryPropertiesChangedTranscation : IDisposable
        {
            private readonly ParamCategory _owner;

            public ParamCategoryPropertiesChangedTranscation(ParamCategory owner)
            {
                _owner = owner;
                _owner.PropertiesChangedTranscationLevel++;
            }
            public void Dispose()
            {
                _owner.PropertiesChangedTranscationLevel--;
                // Raised regardless of any breaker still open on the owner.
                if (_owner.PropertiesChangedTranscationLevel == 0)
                {
                    _owner.OnPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Materializes the input before clearing, so a sequence that reads from this category's
        /// own list still yields its items; null just empties the list.
        /// </summary>
        public void SetDefaultValues(IEnumerable<DefaultValueToken> defaultValues)
        {
            var newValues = defaultValues?.ToList();
            _defaultValues.Clear();
            if (newValues != null)
            {
               
                foreach (var defaultValue in newValues)
                {
                    _defaultValues.Add(defaultValue);
                }
            }
        }

        /// <summary>
        /// Writes user edits back to the meta. Without a meta, a new one is made from the current
        /// values but with Level User. With a meta, IsPreferred is copied only for non-System
        /// categories and a changed Description is always copied; for a System category that also
        /// moves both the category and its meta to Modified. Example: a System category renamed
        /// from A to B gets meta Description B and Level Modified, and the Level setter raises
        /// PropertiesChanged unless a scope is open.
        /// </summary>
        public virtual void UpdateMeta()
        {
            if (ParamCategoryMeta == null)
            {
                ParamCategoryMeta = new ParamCategoryMeta
                {
                    Id = Id,
                    Description = Description,
                    IsPreferred = IsPreferred,
                    Level = ParamCategoryLevel.User
                };
            }
            else
            {
                bool changed;
                if (Level != ParamCategoryLevel.System && ParamCategoryMeta.IsPreferred != IsPreferred)
                {
                    ParamCategoryMeta.IsPreferred = IsPreferred;
                }
                changed = false;
                if (ParamCategoryMeta.Description != Description)
                {
                    ParamCategoryMeta.Description = Description;
                    changed = true;
                }
                if (changed && Level ==ParamCategoryLevel.System)
                {
                    Level = ParamCategoryMeta.Level = ParamCategoryLevel.Modified;
                }
            }
        }
    }
}
