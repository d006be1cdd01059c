/*
 * Holds the categories of one probe, application and mode, tracks which one is active and applies
 * that category's default values to the parameters of an associated mode. AssociateMode loads each
 * category's tokens through CategoryParamValueLoader and then re-selects the active category;
 * selecting a category opens a visual transaction on the mode, runs the registered filters over a
 * copy of its parameters and sets defaults from the category on them. The container subscribes to
 * each category's PropertiesChanged to clear other categories' preferred flag when one becomes
 * preferred, and re-raises changes as CategoryPropertiesChanged; list changes surface as
 * CategoriesChanged.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryContainer
    {
        #region Fields
        private ParamCategory _activeCategory;
        private readonly NotificationList<ParamCategory> _categories;
        private readonly NotificationList<IParameterFilter> _filters;

        /// <summary>
        /// While above zero, the filters' Filter step is skipped when the active category changes.
        /// </summary>
        public int _categoryChangedFilterBreakerLevel;
        /// <summary>
        /// While above zero, ActiveCategoryChanged is not raised, though defaults are still
        /// applied.
        /// </summary>
        public int _activeCategoryChangedBreakerLevel;

        protected IMode Mode;
        #endregion

        #region Events
        public event EventHandler ActiveCategoryChanged;
        public event EventHandler<CollectionChangedArgs<ParamCategory>> CategoriesChanged;
        public event EventHandler<ParamCategoryPropertiesChangedArgs> CategoryPropertiesChanged;
        #endregion

        #region Public Properties
        public ParamCategory ActiveCategory
        {
            get
            {
                return _activeCategory;
            }
            set
            {
                // Setting the category that is already active does nothing and reapplies no
                // defaults. Any other value must be in Categories, or InvalidDataException is
                // thrown before anything changes.
                if(_activeCategory!= value)
                {
                    if (!Categories.Contains(value))
                    {
                        throw new InvalidDataException("Category is not in Container.");
                    }
                    Logger.WriteLineInfo("Mode:{0}, Active category {1} to {2}", value.ModeName, _activeCategory==null? "":_activeCategory.Id, value.Id);
                    _activeCategory = value;
                    OnActiveCategoryChanged();
                }
            }
        }

        public IReadableList<ParamCategory> Categories => _categories;

        public string ModeName { get; private set; }

        public string ProbeName { get; private set; }

        public string ApplicationId { get; private set; }

        public bool ModeAssociated => Mode != null;

        public ParamCategoryContainer(string probeName, string applicationId, string modeName)
        {
            ModeName = modeName;
            ApplicationId = applicationId;
            ProbeName = probeName;
            _categories = new NotificationList<ParamCategory>(OnParamCategoriesChanged);
            _filters = new NotificationList<IParameterFilter>();
        }

        public IReadableList<IParameterFilter> Filters => _filters;

        /// <summary>
        /// Replacing a mode first clears every category's default values, then loads them for the
        /// new mode. Passing null detaches: values are cleared and the active category field is
        /// left as it was.
        /// </summary>
        public void AssociateMode(IMode mode)
        {
            if (Mode != null)
            {
                UnloadCategoryParamValues();
            }
            Mode = mode;
            if (Mode != null)
            {
                LoadCategoryParamValues();
                // Reselected even when it is the one already active, so the mode takes its values.
                _activeCategory = null;
                InitActiveCategory();
            }
        }

        /// <summary>
        /// Picks the first preferred category, else the first; on an empty container the result is
        /// null, which equals the cleared field, so nothing is set and nothing throws.
        /// </summary>
        protected virtual void InitActiveCategory()
        {
            ActiveCategory = Categories.FirstOrDefault(x => x.IsPreferred) ?? Categories.FirstOrDefault();
        }

        /// <summary>
        /// Order inside the transaction: pre hook, filtering of a copy of the mode's parameters,
        /// separation for non-default categories, defaults from the active category on each
        /// parameter in the separated list, the changed event unless suppressed, then the post
        /// hook. Nothing happens without both a mode and an active category.
        /// </summary>
        protected virtual void OnActiveCategoryChanged()
        {
            if (Mode != null && ActiveCategory != null)
            {
                using (Mode.Visual.CreateTransaction(withAcq: true))
                {
                    OnPreActiveCategoryChanged();

                    RecordNamedList<ParameterBase> parameters = new RecordNamedList<ParameterBase>();
                    parameters.AddRange(Mode.Parameters);
                    if (_categoryChangedFilterBreakerLevel == 0)
                    {
                        foreach (var filter in _filters)
                        {
                            filter.Filter(parameters);
                        }
                    }

                    var changedParameters = new System.Collections.Generic.List<ParameterBase>(parameters);

                    // A default category skips Seperate, so its values go to every parameter that
                    // passed filtering.
                    bool isDefaultCategory = ActiveCategory is IDefaultParamCategory;

                    System.Collections.Generic.IList<ParameterBase> defaultCategoryParams = null;

                    if (!isDefaultCategory)
                        Seperate(changedParameters, out defaultCategoryParams);

                    foreach (var parameter in changedParameters)
                    {
                        SetDefaultValue(parameter, ActiveCategory);
                    }

                    if (_activeCategoryChangedBreakerLevel == 0)
                    {
                        RaiseActiveCategoryChanged();
                    }

                    OnPostActiveCategoryChanged();
                }
            }
        }

        /// <summary>
        /// A filter already registered is ignored, so each runs once per category change.
        /// </summary>
        public void RegisterParameterFilter(IParameterFilter parameterFilter)
        {
            if (!_filters.Contains(parameterFilter))
            {
                _filters.Add(parameterFilter);
            }
        }

        /// <summary>
        /// Uses the first token whose name matches the parameter's meta name; no match or a null
        /// category leaves the parameter unchanged. For a Local parameter a user-defined token is
        /// not applied; its Previous token is used instead. Example: a Local parameter whose token
        /// is user-defined and chains to an earlier token receives that earlier token.
        /// </summary>
        protected void SetDefaultValue(ParameterBase parameter, ParamCategory category)
        {
            if (category != null)
            {
                var paramCategoryValue = category.DefaultValues.FirstOrDefault(x => x.Name == parameter.Meta.Name);
                if (paramCategoryValue != null)
                {
                    if (parameter.Scope == ParameterScopeEnum.Local &&
                        paramCategoryValue.Priority is UserDefinedParameterMetaPriority)
                    {
                        if (paramCategoryValue.Previous == null)
                        {
                            //this parameter will equal to default parameter
                            return;
                        }
                        else
                        {
                            paramCategoryValue = paramCategoryValue.Previous;
                        }
                    }

                    parameter.SetDefaultInformation(paramCategoryValue);
                }
            }
        }

        protected void RaiseActiveCategoryChanged()
        {
            ActiveCategoryChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the tokens of every category so no values from the old mode remain.
        /// </summary>
        private void UnloadCategoryParamValues()
        {
            foreach (var paramCategory in Categories)
            {
                paramCategory.SetDefaultValues(null);
            }
        }

        /// <summary>
        /// Replaces each category's tokens with what the registered loader returns for this mode,
        /// or with nothing when no loader is registered.
        /// </summary>
        private void LoadCategoryParamValues()
        {
            foreach (var paramCategory in Categories)
            {
                var defaultValues = CategoryParamValueLoader.LoadCategoryParamValues(Mode, paramCategory);
                paramCategory.SetDefaultValues(defaultValues);
            }
        }

        /// <summary>
        /// Builds a new container with a single preferred DefaultParamCategory whose Id is
        /// FactoryDefault and whose Description is the application id; its Level is left at the
        /// default and no mode is associated.
        /// </summary>
        public static ParamCategoryContainer GetFactoryDefaultContainer(string probeName, string applicationId, string modeName)
        {
            ParamCategoryMeta paramCategoryMeta = new ParamCategoryMeta
            {
                Id = "FactoryDefault",
                Description = applicationId,
                IsPreferred = true,
            };
            DefaultParamCategory defaultParamCategory = new DefaultParamCategory(paramCategoryMeta)
            {
                ModeName = modeName
            };

            ParamCategoryContainer categoryContainer =
                new ParamCategoryContainer(probeName, applicationId, modeName);
            categoryContainer.AddCategory(defaultParamCategory);

            return categoryContainer;
        }

        private void OnParamCategoriesChanged(object sender, CollectionChangedArgs<ParamCategory> e)
        {
            OnParamCategoriesChanged(e);
        }

        private void OnParamCategoriesChanged(CollectionChangedArgs<ParamCategory> e)
        {
            CategoriesChanged?.Invoke(this, e);
        }

        protected void OnCategoryPropertiesChanged(ParamCategoryPropertiesChangedArgs e)
        {
            CategoryPropertiesChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Runs on any property change of a member category. When the changed category is
        /// preferred, every other category's flag is cleared inside a breaker so their own
        /// PropertiesChanged does not re-enter here; their IsPreferredChanged still fires. Example:
        /// A is preferred, B is set preferred, B raises PropertiesChanged, A is cleared silently,
        /// and CategoryPropertiesChanged reports B.
        /// </summary>
        protected virtual void OnCategoryPropertiesChanged(object sender, EventArgs e)
        {
            ParamCategory changedCategory = (ParamCategory)sender;
            if (changedCategory.IsPreferred)
            {
                var categories = Categories.Where(x => x != changedCategory).ToArray();
                foreach (var paramCategory in categories)
                {
                    using (paramCategory.CreatePropertiesChangedBreaker())
                    {
                        paramCategory.IsPreferred = false;
                    }
                }
            }
            OnCategoryPropertiesChanged(new ParamCategoryPropertiesChangedArgs(changedCategory));
        }

        /// <summary>
        /// A category whose Id is already present is ignored and not subscribed. Subscription
        /// starts only here, so a category created with IsPreferred true does not clear the flag on
        /// others, and several can be preferred until one of them changes.
        /// </summary>
        public void AddCategory(ParamCategory category)
        {
            ParamCategory existCategory = _categories.FirstOrDefault(x => x.Id == category.Id);
            if(existCategory == null)
            {
                category.PropertiesChanged += OnCategoryPropertiesChanged;
                _categories.Add(category);
            }
        }


        /// <summary>
        /// The new category is returned even when an existing category with the same Id keeps it
        /// out of the list.
        /// </summary>
        public virtual ParamCategory CreateCategory(string categoryId, string categoryName, bool isPreferred, ParamCategoryLevel level)
        {
            ParamCategoryMeta paramCategoryMeta = new ParamCategoryMeta
            {
                Id = categoryId,
                Description = categoryName,
                IsPreferred = isPreferred,
                Level = level
            };
            ParamCategory category =
                new ParamCategory(paramCategoryMeta)
                {
                    ModeName = ModeName
                };

            AddCategory(category);
            return category;

        }

        /// <summary>
        /// Matches by Id. The active category moves off the one being removed while it is still in
        /// the list, since the ActiveCategory setter requires its target to be a member. If the
        /// removed category was preferred, the new active one takes the flag, which through the
        /// handler clears it on the rest, including the removed one while it is still subscribed.
        /// </summary>
        public void RemoveCategory(ParamCategory category)
        {
            ParamCategory existCategory = _categories.FirstOrDefault(x => x.Id == category.Id);
            if(existCategory!=null)
            {
                if(ActiveCategory==existCategory)
                {
                    // The category being removed stays active only when no other category remains.
                    ActiveCategory = Categories.FirstOrDefault(x => x.ParamCategoryMeta.IsPreferred && x != existCategory) ??
                                     Categories.FirstOrDefault(x => x != existCategory) ?? existCategory;
                }

                if(existCategory.IsPreferred && ActiveCategory!=null)
                {
                    ActiveCategory.IsPreferred = true;
                }
                category.PropertiesChanged -= OnCategoryPropertiesChanged;
                _categories.Remove(category);
            }
        }

        /// <summary>
        /// Sets the field directly: no membership check, logging, value application or event.
        /// </summary>
        public void SetActiveCategoryOnly(ParamCategory category)
        {
            _activeCategory = category;
        }

        /// <summary>
        /// Same choice as InitActiveCategory, returned without being assigned.
        /// </summary>
        protected virtual ParamCategory GetActiveCategory()
        {
            return Categories.FirstOrDefault(x => x.IsPreferred) ??
                   Categories.FirstOrDefault();
        }

        /// <summary>
        /// Both hooks run inside the mode's transaction, this one before any value is applied and
        /// the post hook after the changed event.
        /// </summary>
        protected virtual void OnPreActiveCategoryChanged()
        {
            
        }

        protected virtual void OnPostActiveCategoryChanged()
        {
            
        }

        public override string ToString()
        {
            return $"#Name:{ModeName} #ActiveCategory:{ActiveCategory}";
        }
        #endregion

        #region Filters

        /// <summary>
        /// Every filter runs, since the compound OR does not stop early; the result is true when
        /// any filter reports true. defaultCategoryParams starts as a new empty list handed to each
        /// filter.
        /// </summary>
        public bool Seperate(System.Collections.Generic.IList<ParameterBase> changedParameters, out System.Collections.Generic.IList<ParameterBase> defaultCategoryParams)
        {
            defaultCategoryParams = new System.Collections.Generic.List<ParameterBase>();
            bool filtered = false;
            foreach (var filter in _filters)
            {
                filtered|= filter.Seperate(changedParameters, defaultCategoryParams);
            }

            return filtered;
        }

        #endregion

    }
}
