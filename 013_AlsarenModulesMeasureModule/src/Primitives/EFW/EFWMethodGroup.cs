/*
 * Base for a group of weight-estimation methods. It holds the candidate methods, a prefer value
 * whose Root priority starts as the first candidate, and a working method whose changes raise
 * WorkingMethodChanged. Subclasses map each method to the item names it needs and compute the
 * weight from those items, and GetDependentItems() merges the names across every candidate.
 * CreateWeightValue rounds a computed weight and picks its target unit from the IMeasureService
 * settings, so it needs that service registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal abstract class EFWMethodGroup : IEFWMethodGroup
    {
        #region Fields

        /// <summary>
        /// Starts at MeasureTypes.None, so assigning any other method first raises
        /// WorkingMethodChanged, while assigning None again raises nothing.
        /// </summary>
        private BaseType _workingMethod = MeasureTypes.None;

        #endregion

        #region External Events

        public event EventHandler WorkingMethodChanged;

        #endregion

        #region Static Functions

        public abstract BaseType GetMatchedMethod(IEnumerable<string> items);

        #endregion


        #region External Properties

        /// <summary>
        /// Priority-layered prefer value; the constructor fills its Root level with the first
        /// candidate only when EFW support is on.
        /// </summary>
        internal ParameterDefaultValue DefaultPreferMethod { get; private set; }
        internal BaseType PreferMethod
        {
            get { return (BaseType)DefaultPreferMethod.DefaultValue; }
        }

        public string AuthorName { get; private set; }

        public IReadableList<BaseType> CandidateMethods { get; private set; }

        public BaseType WorkingMethod
        {
            get { return _workingMethod; }
            set
            {
                if (_workingMethod != value)
                {
                    _workingMethod = value;
                    OnWorkingMethodChanged();
                }
            }
        }

        /// <summary>
        /// True when the value stored at Root priority differs from DefaultValue, so another
        /// priority level supplies the effective prefer method.
        /// </summary>
        internal bool HasUserDefinePrefer { get { return DefaultPreferMethod.GetPriorityValue(ParameterMetaPriorities.Root) != DefaultPreferMethod.DefaultValue; } }
        #endregion

        #region Constructor

        /// <summary>
        /// The order of methods matters: the first one becomes the Root prefer value.
        /// </summary>
        protected EFWMethodGroup(string authorName, params BaseType[] methods)
        {
            if (ResourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportEFW", true))
            {
                CandidateMethods = new NotificationList<BaseType>(methods);
                DefaultPreferMethod = new ParameterDefaultValue();
                DefaultPreferMethod.SetPriorityValue(ParameterMetaPriorities.Root, CandidateMethods[0]);
            }
            else
            {
                // With support off the group has no candidates and no Root prefer value, so
                // GetDependentItems() returns an empty list.
                CandidateMethods = new NotificationList<BaseType>();
                DefaultPreferMethod = new ParameterDefaultValue();
            }

           AuthorName = authorName;
        }

        #endregion

        #region Static Functions

        // Written for the build: the formula groups read their lengths in cm as EFW does.
        protected static double GetMeasuredValueInCm(FloatValue measureValue)
        {
            return EFW.GetMeasuredValueInCm(measureValue);
        }

        protected FloatValue CreateWeightValue(float value, Unit unit)
        {
            //对结果作四舍五入处理
            if (!float.IsNaN(value))
            {
                // Rounds away from zero, e.g. 1234.5 with zero digits gives 1235 rather than 1234;
                // NaN passes through unrounded.
                value = (float)Math.Round(
                    value,
                    ServiceManager.Instance.GetService<IMeasureService>().Settings.ResultDigits, MidpointRounding.AwayFromZero);
            }

            string efwUnit = ServiceManager.Instance.GetService<IMeasureService>().Settings.EFWUnit;

           var targetUnit = this.ParseEFWUnit(unit, efwUnit);

            // Unit stays the unit of the input value, while TargetUnit carries the one chosen from
            // the EFWUnit setting.
            return new FloatValue("EFW")
            {
                Description = "EFW",
                Value = value,
                Unit = unit,
                TargetUnit = targetUnit
            };
        }

        #endregion

        #region Functions

        public abstract IReadableList<string> GetDependentItems(BaseType method);
        public abstract FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents);

        /// <summary>
        /// Merges the dependents of all candidates in first-seen order, skipping repeats: if one
        /// method needs a, b and another needs b, c, the result is a, b, c.
        /// </summary>
        public IReadableList<string> GetDependentItems()
        {
            var list = new NotificationList<string>();
            foreach (var method in CandidateMethods)
            {
                foreach (var item in GetDependentItems(method))
                {
                    if (!list.Contains(item))
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Overrides must call the base to keep raising WorkingMethodChanged.
        /// </summary>
        protected virtual void OnWorkingMethodChanged()
        {
            if (WorkingMethodChanged != null)
                WorkingMethodChanged(this, EventArgs.Empty);
        }

        private Unit ParseEFWUnit(Unit srcUnit, string efwUnit)
        {
            Unit unit;
            // Case-insensitive match: auto keeps the source unit, g and kg map directly, and any
            // other text, such as lb, falls back to g; efwUnit must not be null since Equals is
            // called on it.
            if (efwUnit.Equals("auto", StringComparison.InvariantCultureIgnoreCase))
                unit = srcUnit;
            else if (efwUnit.Equals("g", StringComparison.InvariantCultureIgnoreCase))
                unit = Unit.g;
            else if (efwUnit.Equals("kg", StringComparison.InvariantCultureIgnoreCase))
                unit = Unit.kg;
            else
                unit = Unit.g;
            return unit;
        }
        #endregion
    }
}
