/*
 * Extends the one-ray hip measurement with a beta ray and a growth-type classification. While the
 * item is running, each pointer event goes to the active ray, and the point of every other ray
 * already drawn is moved to the same logical point. The calculator derives the alpha and beta
 * angles from the rays' absolute angles and checks them against fixed angle ranges. When the
 * parent is a HipTwoAngle, it either reports a single type or fills the parent's candidate list,
 * and a known patient age in days picks between the two Type II subtypes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class HipTwoRay : HipOneRay
    {
        internal static readonly string BetaKey = "Beta";

        /// <summary>
        /// Age limit in days: a patient at most this old is Type IIa, and an older one is Type IIb.
        /// </summary>
        private const int DaysOfThreeMonth = 90;//天

        public Ray BetaLine { get; private set; }

        internal HipTwoRay(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            // The beta ray is added after the base and alpha rays that the HipOneRay constructor
            // adds.
            BetaLine = (Ray)meta.ChildItems[BetaKey].CreateItem(this);
            ChildItems.Add(BetaLine);
        }

        protected override bool OnExecute(PointInfo args)
        {
            // An item named Ungroup skips the shared-point handling and behaves like HipOneRay.
            if (string.Equals(Name, "Ungroup"))
            {
                return base.OnExecute(args);
            }
            if (args != null && CurrentChildItem != null)
            {
                // While running, the event is handled entirely here and true is returned, so
                // HipOneRay's right-tap reopen logic applies only in other states.
                if (State == ItemStates.Running)
                {
                    CurrentChildItem.Execute(args); // mouse up会执行下一把
                    // Each other ray that already has geometry has its point moved to the
                    // pointer's logical point, so every drawn ray's point follows the pointer.
                    if (BaseLine != null && BaseLine != CurrentChildItem &&
                        BaseLine.GeoFeature != null)
                    {
                        BaseLine.GeoFeature.Point = args.LogicPoint;
                    }
                    if (AlphaLine != null && AlphaLine != CurrentChildItem
                        && AlphaLine.GeoFeature != null)
                    {
                        AlphaLine.GeoFeature.Point  = args.LogicPoint;
                    }
                    if (BetaLine != null && BetaLine != CurrentChildItem
                        && BetaLine.GeoFeature != null)
                    {
                        BetaLine.GeoFeature.Point = args.LogicPoint;
                    }
                }
                else
                {
                    return base.OnExecute(args);
                }
            }
            else
            {
                return base.OnExecute(args);
            }
            return true;
        }

        protected override bool BaseLineOnly()
        {
            // Deactivation cleanup applies only while neither the alpha nor the beta ray has been
            // drawn.
            return BetaLine.GeoFeature == null && AlphaLine.GeoFeature == null;
        }

        /// <summary>
        /// Rejects a null meta or a BaseType other than HipTwoRay with ArgumentException, then
        /// attaches a HipTwoRayCal.
        /// </summary>
        internal static HipTwoRay CreateHipTwoRay(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.HipTwoRay)
            {
                throw new ArgumentException();
            }
            var result = new HipTwoRay(meta, parent);
            result.Calculator = new HipTwoRayCal(result);
            return result;
        }

        internal class HipTwoRayCal : Calculator<HipTwoRay>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "HIP(αβ)", 
                        "Angle α", "Angle β",
                        "Type" };
                }
            }

            public HipTwoRayCal(HipTwoRay item) : base(item) {}
            public HipTwoRayCal() { }
            
            /// <summary>
            /// Returns a type only for Type I, or for Type IIa or IIb when a birthday is known;
            /// other ranges return empty and may fill the parent's candidates instead. When the
            /// parent is not a HipTwoAngle, nothing changes and empty is returned.
            /// </summary>
            private string UpdateGrowthType(float alphaAngle, float betaAngle)
            {
                string type = string.Empty;
                var parent = RefItem.Parent as HipTwoAngle;
                if (parent != null)
                {
                    // Example: alpha 62° with beta 50° gives Type I, while alpha 62° with beta 60°
                    // matches no range and clears the candidates.
                    if (alphaAngle > 60 && betaAngle < 55)
                    {
                        type = "Type I";
                    }
                    else if (alphaAngle >= 43 && alphaAngle <= 60 && 
                        betaAngle >= 55 && betaAngle <= 77)
                    {
                        // For alpha 43–60° with beta 55–77°, the birthday from the measure
                        // settings decides the subtype.
                        var settings = ServiceManager.Instance.GetService<IMeasureService>().Settings;
                        var birthday = settings.GetCurrentPatientBirthday();
                        if (birthday != null)  //如果有生日 
                        {
                            // Example: a birthday 90 days back gives Type IIa, and 91 days gives
                            // Type IIb.
                            double totalDays = (DateTime.UtcNow - birthday.Value).TotalDays;
                            if (totalDays <= DaysOfThreeMonth)
                            {
                                type = "Type IIa";
                            }
                            else
                            {
                                type = "Type IIb";
                            }
                        }
                        else
                        {
                            // Without a birthday no type is chosen; the parent's list is rebuilt
                            // with both subtypes inside a LockOnCollectionChanged scope.
                            using (parent.GrowthTypeCandidates.LockOnCollectionChanged())
                            {
                                parent.GrowthTypeCandidates.Clear();
                                parent.GrowthTypeCandidates.AddRange(new[] { "Type IIa", 
                                    "Type IIb" });
                            }
                        }
                    }
                    else if (alphaAngle < 43 && betaAngle > 77)
                    {
                        // Alpha below 43° with beta above 77° only offers candidates, and no
                        // single type is returned.
                        using (parent.GrowthTypeCandidates.LockOnCollectionChanged())
                        {
                            parent.GrowthTypeCandidates.Clear();
                            parent.GrowthTypeCandidates.AddRange(new[] { "Type IIIa", 
                                "Type IIIb", "Type IV" });
                        }
                    }
                    else
                    {
                        // NaN angles fail every comparison and end up here, so missing rays clear
                        // the candidates.
                        parent.GrowthTypeCandidates.Clear();
                    }

                    // A chosen type replaces the candidate list with that single entry.
                    if (type != string.Empty)
                    {
                        using (parent.GrowthTypeCandidates.LockOnCollectionChanged())
                        {
                            parent.GrowthTypeCandidates.Clear();
                            parent.GrowthTypeCandidates.Add(type);
                        }
                    }
                }
                return type;
            }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    // Values are cleared first; the loop below rewrites each recognised output.
                    RefItem.Feature.Values.Clear();
                    // Alpha stays NaN unless both the alpha and base rays exist; for example,
                    // alpha -25° and base 35° give 60°.
                    float angleAlpha = float.NaN;
                    if (RefItem.AlphaLine.GeoFeature != null && RefItem.BaseLine.GeoFeature != null)
                    {
                        // In Hip2, 绝对值相加，即一定为正数
                        angleAlpha = Math.Abs(RefItem.AlphaLine.GeoFeature.Angle) + Math.Abs(RefItem.BaseLine.GeoFeature.Angle);
                    }

                    // Beta stays NaN unless the beta and base rays exist; for example, beta 100°
                    // and base 35° give 65°.
                    float angleBeta = float.NaN;
                    if (RefItem.BetaLine.GeoFeature != null && RefItem.BaseLine.GeoFeature != null)
                    {
                        // In Hip2, Beta线实际上是Base线的反方向的延长线，
                        // 所以Beta角度+Base角度的绝对值，即结果是Beta-Base绝对值。
                        // eg:往左转来+30度(-30)，reverse再往左-60(60)，等于往右画 30(-30-60=-90,加绝对值是90)，应该显示30.
                        angleBeta = Math.Abs(RefItem.BetaLine.GeoFeature.Angle) - Math.Abs(RefItem.BaseLine.GeoFeature.Angle);
                    }

                    // 更新类型
                    var type = UpdateGrowthType(angleAlpha, angleBeta);

                    // The type is computed before this loop, so the Type output matches the angles
                    // just derived; unrecognised output names are skipped.
                    foreach (var output in Outputs)
                    {
                        // 先置空HIP，再计算input方式，这个值不需要计算。
                        if (output.Name == "HIP(αβ)")
                        {
                            RefItem.Feature.UpdateValue(output, string.Empty);
                        }
                        else if (output.Name == "Angle α")
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(angleAlpha), Unit.degree);
                        }
                        else if (output.Name == "Angle β")
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(angleBeta), Unit.degree);
                        }
                        else if (output.Name == "Type")
                        {
                            // Written as text, and empty when the angles only produced candidates
                            // or matched no range.
                            RefItem.Feature.UpdateValue(output, type);
                        }
                    }
                }
            }
        }
    }
}
