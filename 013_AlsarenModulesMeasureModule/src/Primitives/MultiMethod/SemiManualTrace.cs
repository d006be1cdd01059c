/*
 * A multi-method trace item for the SemiManualTrace and SemiManualTraceByFlowVol types that keeps
 * DescriptionPostfix in step with the working method's description. Its handler runs once at
 * construction and again on each WorkingMethodChanged.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///SemiManualTrace
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    public class SemiManualTrace : MultiMethodItem
    {
        public SemiManualTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // && binds tighter than ||, so this throws for a null meta or when BaseType is neither
            // accepted type.
            if (meta == null || meta.BaseType != MeasureTypes.SemiManualTrace && meta.BaseType != MeasureTypes.SemiManualTraceByFlowVol)
                throw new ArgumentException();

            this.WorkingMethodChanged += MultiSemiautoTraceWorkingMethodChanged;

            MultiSemiautoTraceWorkingMethodChanged(null, EventArgs.Empty);//初始化
        }
        void MultiSemiautoTraceWorkingMethodChanged(object sender, EventArgs e)
        {
            // With no working method the postfix is left as it was.
            if (this.WorkingMethod != null)
            {
                var description =this.WorkingMethod.Description;
                // The prefix is only stripped for an item with a Parent; a top-level item uses the
                // full description.
                if (this.Parent != null)
                {
                    var prefix1 = this.Meta.Args.TryGetItem(MeasureParam.PrefixKey);

                    if (prefix1 != null && !string.IsNullOrEmpty(prefix1.Value))
                    {
                        // Splits on spaces and keeps just the second word when the first equals
                        // the prefix exactly: with prefix LA, LA Trace gives Trace and LA Vol
                        // Trace gives Vol.
                        var subList = this.WorkingMethod.Description.Split(' ');
                        if(subList.Length>1 && subList[0].Equals(prefix1.Value))
                            description = subList[1];
                    }
                }

                this.DescriptionPostfix = description;
            }
        }

        public static SemiManualTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            return new SemiManualTrace(meta, parent);
        }
    }
}
