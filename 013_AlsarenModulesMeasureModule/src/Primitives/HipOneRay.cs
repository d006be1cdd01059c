/*
 * Measures a hip angle from two rays, a base line and an alpha line, created from the meta's child
 * items. A right tap on a finished measurement reopens it. Deactivating an unfinished top-level
 * measurement that has only its base line deletes its feature and undoes all steps. The calculator
 * blanks the HIP(α) output and reports Angle α as the sum of the two rays' absolute angles.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.RenderModule;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class HipOneRay : ProtocolItem
    {
        internal static readonly string BaselineKey = "BaseLine";
        internal static readonly string AlphaKey = "Alpha";

        public Ray BaseLine { get; private set; }
        public Ray AlphaLine { get; private set; }

        internal HipOneRay(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // The direct casts throw InvalidCastException if a created child is not a Ray, and
            // both rays are added to ChildItems regardless.
            BaseLine = (Ray)meta.ChildItems[BaselineKey].CreateItem(this);
            AlphaLine = (Ray)meta.ChildItems[AlphaKey].CreateItem(this);
            ChildItems.Add(BaseLine);
            ChildItems.Add(AlphaLine);

        }

        protected override bool OnExecute(PointInfo args)
        {
            if (args != null && CurrentChildItem != null)
            {
                // Right-tapping a finished item puts the active child back to Waiting and the item
                // back to Running before base handling sees the tap.
                if (State == ItemStates.Finished && args.Action == PointAction.RightTap)
                {
                    CurrentChildItem.State = ItemStates.Waiting;
                    State = ItemStates.Running;
                }
            }
            return base.OnExecute(args);
        }

        /// <summary>
        /// 检查Ray Items是否只有BaseLine
        /// </summary>
        /// <returns></returns>
        protected virtual bool BaseLineOnly()
        {
            // HipTwoRay overrides this to also require that the beta ray is absent.
            return AlphaLine.GeoFeature == null;
        }

        protected internal override void OnDeActivate()
        {
            // Cleanup applies only to an unfinished measurement with no alpha ray drawn yet.
            if (State != ItemStates.Finished && BaseLineOnly())
            {
                //游离态item，切换检查项目时被执行。
                if (Feature != null && Feature.Parent == null)
                {
                    // Only a feature without a parent is deleted as a top feature, after which all
                    // steps are undone; base deactivation runs in every case.
                    ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                    UnExecute(UnExecuteAction.AllSteps);
                }
            }
            base.OnDeActivate();
        }

        /// <summary>
        /// Rejects a null meta or a BaseType other than HipOneRay with ArgumentException, then
        /// attaches a HipOneRayCal.
        /// </summary>
        internal static HipOneRay CreateHipOneRay(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.HipOneRay)
            {
                throw new ArgumentException();
            }
            var result = new HipOneRay(meta, parent);
            result.Calculator = new HipOneRayCal(result);
            return result;
        }

        internal class HipOneRayCal : Calculator<HipOneRay>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "HIP(α)", "Angle α" };
                }
            }

            public HipOneRayCal(HipOneRay item) : base(item){}
            public HipOneRayCal() { }
            
            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    RefItem.Feature.Values.Clear(); // events
                    // Output unit define
                    Unit angleUnit = Unit.degree;

                    // HIP(α) should be clean
                    var hip = Outputs.FirstOrDefault(x => string.Equals(x.Name, "HIP(α)"));
                    // HIP(α) is set to an empty string before the loop, so this calculator never
                    // gives it a number.
                    if (hip != null)
                    {
                        RefItem.Feature.UpdateValue(hip, string.Empty);
                    }
                    
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "Angle α"))
                        {
                            // Angle α is written only when both rays have geometry; otherwise the
                            // output stays absent after the clear.
                            if (RefItem.AlphaLine != null && RefItem.AlphaLine.GeoFeature != null)
                            {
                                if (RefItem.BaseLine != null && RefItem.BaseLine.GeoFeature != null)
                                {
                                    // In Hip1, 绝对值相加，即一定为正数
                                    var angle = Math.Abs(RefItem.AlphaLine.GeoFeature.Angle) + Math.Abs(RefItem.BaseLine.GeoFeature.Angle);
                                    // Example: alpha -20° and base 40° give 20 + 40 = 60°.
                                    RefItem.Feature.UpdateValue(output, RoundValue(angle), angleUnit);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
