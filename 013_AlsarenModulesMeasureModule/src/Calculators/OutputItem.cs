/*
 * Describes one output of a calculator from the arguments in its OutputItemMeta: its name,
 * description texts, an optional unit and whether the output is indispensable. The constructor
 * stores the meta first because Initialize and Name both read it. Initialize fills the
 * descriptions through UpdateDescription and then parses the unit, brief annotation and
 * indispensable flag. Reload re-reads only the unit, and only when the meta reports a dirty value.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public class OutputItem : INamedObject<string>
    {
        public string Name
        {
            get
            {
                return Meta.Name;
            }
        }

        internal OutputItemMeta Meta
        {
            get;
            private set;
        }

        /// <summary>
        /// 输出值的描述
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// 额外的描述
        /// </summary>
        public string AdditionalDescription
        {
            get;
            private set;
        }

        public string BriefDescription
        {
            get;
            private set;
        }

        public Unit? Unit
        {
            get;
            private set;
        }

        /// <summary>
        /// 必须的项，如：生物物理评分等
        /// </summary>
        public bool IsIndispensable
        {
            get;
            private set;
        }

        public OutputItem(OutputItemMeta meta)
        {
            Meta = meta;
            Initialize();
        }

        internal void UpdateDescription(string description = null, string additionalDescription = null, string briefDescription = null)
        {
            // A non-empty brief text is applied first, but the else branch below resets it to
            // empty, so it only survives when a description is also given.
            if (!string.IsNullOrEmpty(briefDescription))
            {
                BriefDescription = briefDescription;
            }
            if (!string.IsNullOrEmpty(description))
            {
                Description = description;
                // A given description also replaces the additional text, setting it to null when
                // none is passed.
                AdditionalDescription = additionalDescription;
            }
            else
            {
                // Without a description, the configured description argument is used, falling back
                // to the name; an output named X with no argument gets Description X.
                var descParam = Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                if (descParam != null && !string.IsNullOrEmpty(descParam.Value))
                {
                    Description = descParam.Value;
                }
                else
                {
                    Description = Name;
                }
                AdditionalDescription = string.Empty;
                BriefDescription = string.Empty;
            }
        }

        private void Initialize()
        {
            UpdateDescription();
            var unitParam = Meta.Args.TryGetItem(MeasureParam.UnitKey);
            // A missing argument, or text that is neither a Unit member name nor a number, leaves
            // Unit null.
            if (unitParam != null && Enum.TryParse(unitParam.Value, out Unit result))
            {
                Unit = result;
            }
            else
            {
                Unit = null;
            }

            var briefAnnotationParam = Meta.Args.TryGetItem(MeasureParam.BriefAnnotationKey);
            string annotation = null;
            if (briefAnnotationParam != null)
            {
                annotation = briefAnnotationParam.Value;
            }
            // This replaces the empty brief text set by UpdateDescription, and becomes null when
            // no annotation argument exists.
            BriefDescription = annotation;

            var indispensable = Meta.Args.TryGetItem(MeasureParam.IndispensableKey);
            // bool.TryParse ignores case, so "true" and "True" both set the flag; anything else
            // yields false.
            if (indispensable != null && bool.TryParse(indispensable.Value, out bool result1))
            {
                IsIndispensable = result1;
            }
            else
            {
                IsIndispensable = false;
            }
        }

        public void Reload()
        {
            // Descriptions and the indispensable flag are not re-read here.
            if (Meta.IsValueDirty)
            {
                var unitParam = Meta.Args.TryGetItem(MeasureParam.UnitKey);
                if (unitParam != null && Enum.TryParse(unitParam.Value, out Unit result))
                {
                    Unit = result;
                }
                else
                {
                    Unit = null;
                }
            }
        }
    }
}
