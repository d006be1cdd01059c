/*
 * Builds a plaque-thickness protocol item from two children. One is a splitter that divides a
 * rectangle of the image into numbered zones with evenly spaced, rotatable lines. The other is a
 * set of straight distance lines that the user places with right-clicks, each filed under the zone
 * its start point falls in. VasPlaquesCal walks the lines zone by zone and writes max, mean,
 * population standard deviation and an over-critical count into child features named
 * "ZoneFeatureN", plus the same figures across all zones on the item's own feature. Editing the
 * critical thickness or the zone count triggers a recalculation, and a zone-count change first
 * rebuilds the splitter's line equations and then re-files every existing line by zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.Functions;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class VasPlaques : ProtocolItem
    {
        /// <summary>
        /// Keys into meta.ChildItems that the constructor uses to create the distance-lines and
        /// splitter children.
        /// </summary>
        internal static readonly string LineKey = "Distance";//create child item key
        internal static readonly string SplitterKey = "ZoneSplitter";//create child item key
        /// <summary>
        /// Name given to the CriticalThickness value; the calculator also uses
        /// CriticalThickness.Name as the key when it records the threshold on the result feature.
        /// </summary>
        internal static readonly string ThicknessKey = "Thickness";


        #region IValueItem
        #region property
        /// <summary>
        /// Threshold a distance must strictly exceed to count as over critical; its value is kept
        /// in its own Unit and converted to centimetres before each calculation.
        /// </summary>
        public FloatValue CriticalThickness { get; protected set; }
        /// <summary>
        /// Child holding every placed distance line, grouped by zone index.
        /// </summary>
        public VasPlaqueLines DistanceLines { get; private set; }
        /// <summary>
        /// Child that draws the zone dividers; DistanceLines asks it which zone a new line's start
        /// point lies in.
        /// </summary>
        public VasPlaqueSplitter Splitter { get; private set; }



        #endregion

        #region CreateItemHelper
        /// <summary>
        /// Creates the splitter before the distance lines and adds both to ChildItems in that
        /// order; the `as` casts leave a property null if its child meta produces another item
        /// type. No calculator is attached here, so threshold changes made before CreateVasPlaque
        /// attaches one are skipped by OnInputValueChanged.
        /// </summary>
        internal VasPlaques(ItemMeta meta,IMeasureItem parent):base(meta,false,parent)
        {
            SupportRetain = false;
            Splitter = meta.ChildItems[SplitterKey].CreateItem(this) as VasPlaqueSplitter;
            DistanceLines = meta.ChildItems[LineKey].CreateItem(this) as VasPlaqueLines;
            ChildItems.Add(Splitter);
            ChildItems.Add(DistanceLines);
            // Default threshold is 0.1 in centimetres with millimetres as TargetUnit; the handler
            // is attached after the initializer, so setting this default raises nothing.
            CriticalThickness = new FloatValue(ThicknessKey) { Value = 0.1f, Description = "Critical Thickness", Unit = Unit.cm, TargetUnit = Unit.mm };
            CriticalThickness.ValueChanged += OnInputValueChanged;
            

        }
        /// <summary>
        /// Recomputes the zone statistics whenever the threshold changes; while no calculator is
        /// attached the change is skipped.
        /// </summary>
        private void OnInputValueChanged(object sender, EventArgs args)
        {
            if (this.Calculator != null)
            {
                this.Calculator.Calculate();
            }
        } 
        /// <summary>
        /// Rejects a null meta or one whose BaseType is not VasPlaques with ArgumentException, then
        /// attaches VasPlaquesCal so later threshold and zone changes trigger calculations.
        /// </summary>
        internal static VasPlaques CreateVasPlaque(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.VasPlaques)
            {
                throw new ArgumentException();
            }

            VasPlaques rim = new VasPlaques(meta,parent);
            rim.Calculator = new VasPlaquesCal(rim);
            return rim;
        }

        /// <summary>
        /// Runs on deactivation in three steps: a splitter still being placed is undone by one
        /// step, an item left with no distance lines is removed, and the splitter lines are hidden
        /// before the base handling runs.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            // Only a splitter that is the current child and not yet Finished is rolled back; a
            // finished splitter keeps its geometry.
            if (CurrentChildItem is VasPlaqueSplitter && CurrentChildItem.State != ItemStates.Finished)
            {
                CurrentChildItem.OnUnExecute(UnExecuteAction.OneStep);
            }
            // && binds tighter than ||, so a missing lines feature alone is enough to delete; when
            // a lines feature exists, deletion also needs zero lines, a non-null Feature and a
            // Feature with no parent.
            if (DistanceLines.GeoFeature == null || DistanceLines.GeoFeature.LinesCount == 0 && Feature != null && Feature.Parent == null)
            {
                // The top feature is deleted through the measure service before
                // UnExecute(AllSteps) detaches the item's geometry and clears its Feature.
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                UnExecute(UnExecuteAction.AllSteps);
            }
            // Hides rather than detaches the splitter, so its line equations stay in place for
            // GetCurrentLineZoneIndex.
            if (Splitter != null && Splitter.GeoFeature != null)
            {
                Splitter.GeoFeature.IsVisible = false;
            }
            base.OnDeActivate();
        }
        
        #endregion
        #endregion


        /// <summary>
        /// Computes the results of the whole item from the line lengths held by DistanceLines and
        /// the threshold in CriticalThickness. It writes per-zone child features keyed
        /// "ZoneFeatureN" and global figures on the item's own feature.
        /// </summary>
        internal class VasPlaquesCal : Calculator<VasPlaques>
        {
            /// <summary>
            /// OnCalculate matches Outputs by these exact strings to choose which statistic each
            /// output receives; VasPlaqueKey has no branch in those loops.
            /// </summary>
            internal static readonly string VasPlaqueKey = "Vas Plaque";
            internal static readonly string MaxKey = "Max";
            internal static readonly string MeanKey = "Mean";
            internal static readonly string OverCriticalKey = "Over Critical";
            internal static readonly string StdKey = "Std.";

            /// <summary>
            /// Combined with a zone index, so zone 2 gives "ZoneFeature2" as the child-feature key
            /// and "Zone2" as its description; GlobalPrefix names the all-zones aggregate.
            /// </summary>
            private static readonly string ZoneFeatureKey = "ZoneFeature";
            private static readonly string ZoneKey = "Zone";
            private static readonly string GlobalPrefix = "Global";

            /// <summary>
            /// A fresh array is returned on every read, in the order main, max, mean, std,
            /// over-critical.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { VasPlaqueKey, MaxKey, MeanKey,StdKey,OverCriticalKey }; }
            }

            public VasPlaquesCal(VasPlaques item)
                : base(item)
            {
            }

            public VasPlaquesCal()
            {
            }

            /// <summary>
            /// Does nothing until the item has a Feature. It builds one VasZoneValues per zone,
            /// prunes child features for zones that no longer exist, refreshes each zone's child
            /// feature, and finally writes the global statistics over every distance in every zone.
            /// </summary>
            protected override void OnCalculate()
            {
                if(RefItem != null && RefItem.Feature != null)
                {
                    List<VasZoneValues> features = new List<VasZoneValues>();
                    List<FloatValue> distancesInZones = new List<FloatValue>();

                    float criticalThickness;
                    // TryConvertUnit writes the threshold in centimetres; if the conversion fails
                    // the default 0.1 cm is used, so every calculation has a threshold.
                    if (!RefItem.CriticalThickness.Value.TryConvertUnit(RefItem.CriticalThickness.Unit, Unit.cm, out criticalThickness))
                    {
                        criticalThickness = 0.1f;
                    }

                    if (RefItem.DistanceLines !=null && RefItem.DistanceLines.GeoFeature !=null)
                    {
                        // Keys are zone indices, set up from 1 by the splitter's zone count; a
                        // zone can map to an empty or null list.
                        Dictionary<int, IList<VasPlaqueLineFeature>> featuersInZones = RefItem.DistanceLines.GeoFeature.FeaturesInZones;

                        foreach (var keyValuePair in featuersInZones)
                        {
                            int zoneIndex = keyValuePair.Key;
                            IList<VasPlaqueLineFeature> lineFeatures = keyValuePair.Value;

                            // Both keys are rebuilt every run, so a zone's child feature is found
                            // again under the same key as long as its index is unchanged.
                            string zoneFeatureKey = string.Format("{0}{1}",ZoneFeatureKey,zoneIndex);
                            string zoneKey = string.Format("{0}{1}",ZoneKey,zoneIndex);
                            List<FloatValue> distancesInZone= new List<FloatValue>();

                            // A zone with no lines still adds a VasZoneValues below, with IsEmpty
                            // set and NaN statistics, so its child feature is kept and rewritten.
                            if (lineFeatures != null && lineFeatures.Count > 0)
                            {
                                // Each distance takes the unit of the lines item's primary output
                                // as its TargetUnit, while its Unit is the line's own XUnit.
                                OutputItem primaryOutput = RefItem.DistanceLines.Calculator.PrimaryOutput;
                                foreach (VasPlaqueLineFeature nextFeature in lineFeatures.Where(x => x != null))
                                {
                                    // Named from SequenceIndex, so the third line placed gives
                                    // "Distance_3"; the over-critical filtering below matches
                                    // values by this name.
                                    FloatValue floatValue = new FloatValue(string.Format("Distance_{0}",nextFeature.SequenceIndex))
                                    {
                                        Description = string.Format("  Distance{0}",nextFeature.SequenceIndex),
                                        Value = RoundValue(nextFeature.Length),
                                        Unit = nextFeature.XUnit,
                                        TargetUnit = primaryOutput.Unit
                                    };
                                    distancesInZone.Add(floatValue);
                                }
                            }

                            features.Add(new VasZoneValues(zoneFeatureKey,zoneKey, distancesInZone,criticalThickness));
                            // Every zone's distances are also pooled for the global figures
                            // computed after the loop.
                            distancesInZones.AddRange(distancesInZone);
                        }

                        // ZoneId holds the "ZoneFeatureN" key, so this is the set of child
                        // features that should survive.
                        List<string> zones = features.Select(x => x.ZoneId).ToList();
                        IReadableDictionary<IMeasuredFeature> childFeatures = RefItem.Feature.ChildFeatures;
                        List<string> featureKeys = new List<string>();
                        // Stale keys are gathered first and removed in a second loop because
                        // ChildFeatures is being enumerated here. For example, after dropping from
                        // 4 zones to 3, "ZoneFeature4" is collected and removed. Only keys with
                        // the ZoneFeature prefix are touched.
                        foreach (var keyValuePair in childFeatures)
                        {
                            if (keyValuePair.Key.StartsWith(ZoneFeatureKey) && !zones.Contains(keyValuePair.Key))
                                featureKeys.Add(keyValuePair.Key);
                        }
                        foreach (string pair in featureKeys)
                        {
                            RefItem.Feature.ChildFeatures.Remove(pair);
                        }
                        foreach (VasZoneValues nextVasValues in features)
                        {
                            IMeasuredFeature feature;
                            // A missing or null child feature is replaced by a new MeasuredFeature
                            // under the zone's key before values are written.
                            if (!RefItem.Feature.ChildFeatures.TryGetValue(nextVasValues.ZoneId, out feature) || feature == null)
                            {
                                feature = new MeasuredFeature(nextVasValues.ZoneId, nextVasValues.ZoneDescription);
                                RefItem.Feature.ChildFeatures[nextVasValues.ZoneId] = feature;
                            }

                            // Child features that are not MeasuredFeature instances are left as
                            // they are.
                            MeasuredFeature measuredFeature =feature as MeasuredFeature;
                            if (measuredFeature != null)
                            {
                                // Writes the zone label entry, keyed by the zone id, with its
                                // description and an empty text.
                                measuredFeature.UpdateValue(nextVasValues.ZoneId, nextVasValues.ZoneDescription, string.Empty);
                                foreach (OutputItem nextOutput in Outputs)
                                {
                                    if (string.Equals(nextOutput.Name, MaxKey))
                                    {
                                        // Max and Mean are written in centimetres; Std and the
                                        // over-critical count are written with Unit.None.
                                        measuredFeature.UpdateValue(nextOutput, RoundValue(nextVasValues.Max), Unit.cm, true);
                                    }
                                    else if (string.Equals(nextOutput.Name, MeanKey))
                                    {
                                        measuredFeature.UpdateValue(nextOutput, RoundValue(nextVasValues.Mean), Unit.cm, true);
                                    }
                                    else if (string.Equals(nextOutput.Name, StdKey))
                                    {
                                        measuredFeature.UpdateValue(nextOutput, RoundValue(nextVasValues.Std), Unit.None, true);
                                    }
                                    else if (string.Equals(nextOutput.Name, OverCriticalKey))
                                    {
                                        // The count is the number of this zone's distances
                                        // strictly above the threshold.
                                        measuredFeature.UpdateValue(nextOutput, RoundValue(nextVasValues.OverCriticalDistances.Count), Unit.None, true);

                                        //过滤掉没添加到超过标准的distkey
                                        List<string> overCiriticalDistKeys = nextVasValues.OverCriticalDistances.Select(x => x.Name).ToList();
                                        // Drops every "Distance..." value of this zone that is no
                                        // longer over critical, so the feature lists only lines
                                        // currently above the threshold. For example, with
                                        // Distance_1 and Distance_2 stored and only Distance_2
                                        // over critical, Distance_1 is removed. This runs only
                                        // when Outputs holds the over-critical output.
                                        List<string> needFilterDistKeys = measuredFeature.Values.Keys.Where(x => x.StartsWith("Distance") && !overCiriticalDistKeys.Contains(x)).ToList();
                                        foreach(var distanceKey in needFilterDistKeys)
                                        {
                                            measuredFeature.Values.Remove(distanceKey);
                                        }
                                        
                                        // Re-adds or refreshes each over-critical line's value
                                        // with its name, description, value and both units.
                                        foreach (FloatValue floatValue in nextVasValues.OverCriticalDistances)
                                        {
                                            measuredFeature.UpdateValue(floatValue.Name, floatValue.Description, floatValue.Value, floatValue.Unit, floatValue.TargetUnit);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Built even when DistanceLines or its feature is missing; the pooled list is
                    // then empty, and the item's values are cleared below.
                    VasZoneValues overallFeature = new VasZoneValues(GlobalPrefix, GlobalPrefix, distancesInZones, criticalThickness);
                    if (overallFeature.IsEmpty)
                    {
                        // With no distances anywhere, every value of the item's feature is cleared
                        // and only the primary output is written, as an empty string.
                        RefItem.Feature.Values.Clear();
                        RefItem.Feature.UpdateValue(PrimaryOutput,string.Empty);
                    }
                    else
                    {
                        // The primary output carries an empty string; the figures go into the
                        // separate Max, Mean, Std and over-critical outputs, with the same units
                        // as the per-zone figures.
                        RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);
                        foreach (OutputItem nextOutput in Outputs)
                        {
                            if (string.Equals(nextOutput.Name, MaxKey))
                            {
                                RefItem.Feature.UpdateValue(nextOutput, RoundValue(overallFeature.Max), Unit.cm, true);
                            }
                            else if (string.Equals(nextOutput.Name, MeanKey))
                            {
                                RefItem.Feature.UpdateValue(nextOutput, RoundValue(overallFeature.Mean), Unit.cm, true);
                            }
                            else if (string.Equals(nextOutput.Name, StdKey))
                            {
                                RefItem.Feature.UpdateValue(nextOutput, RoundValue(overallFeature.Std), Unit.None, true);
                            }
                            else if (string.Equals(nextOutput.Name, OverCriticalKey))
                            {
                                RefItem.Feature.UpdateValue(nextOutput, RoundValue(overallFeature.OverCriticalDistances.Count), Unit.None, true);
                            }
                        }
                        // Also records the splitter's current zone count under "Zones", and
                        // CriticalThickness.Clone() under the threshold's name, next to the global
                        // figures.
                        RefItem.Feature.UpdateValue("Zones", new FloatValue("Zones") { Description = "Zone#", Value = RoundValue(RefItem.Splitter.Zones.Value) });
                        RefItem.Feature.UpdateValue(RefItem.CriticalThickness.Name, RefItem.CriticalThickness.Clone());
                    }

                }
            }
        }



        /// <summary>
        /// Statistics over one list of distances: id and description, max, mean, population
        /// standard deviation, and the distances strictly above a threshold. It serves both single
        /// zones and the global aggregate.
        /// </summary>
        private class VasZoneValues
        {
            public string ZoneId { get; private set; }
            public string ZoneDescription { get; private set; }
            public float Max { get; private set; }
            public float Mean { get; private set; }
            public float Std { get; private set; }
            public List<FloatValue> DistancesInZone { get; private set; }
            public List<FloatValue> OverCriticalDistances { get; private set; }
            public bool IsEmpty { get; private set; }

            public VasZoneValues(string zoneID, string zoneDescription,List<FloatValue> distancesInZone,float criticalThickness)
            {
                ZoneId = zoneID;
                ZoneDescription = zoneDescription;
                // A null list is treated as empty, so the statistics below never see null.
                DistancesInZone = distancesInZone ?? new List<FloatValue>();

                if (DistancesInZone.Count > 0)
                {
                    Max = DistancesInZone.Max(x => x.Value);
                    Mean = DistancesInZone.Average(x => x.Value);
                    // Population standard deviation, dividing by the count rather than count minus
                    // one. For 1 and 3, the mean is 2, the squared deviations are 1 and 1, their
                    // average is 1, and Std is 1.
                    Std = (float)Math.Sqrt(DistancesInZone.Average(x => Math.Pow(x.Value-Mean, 2.0d)));
                    IsEmpty = false;
                }
                else
                {
                    // An empty list has no statistics, so NaN fills them and IsEmpty lets callers
                    // tell this case apart.
                    Max = float.NaN;
                    Mean = float.NaN;
                    Std = float.NaN;
                    IsEmpty = true;
                }
                // Strictly greater: with a threshold of 0.1, the values 0.1 and 0.15 give one
                // over-critical distance.
                OverCriticalDistances = DistancesInZone.Where(x => x.Value > criticalThickness).ToList();
            }
        }


        /// <summary>
        /// Item that lets the user draw any number of straight distance lines, one per pair of
        /// right-button releases, stored in a single VasPlaqueLinesFeature bucketed by splitter
        /// zone. Its own calculator's OnCalculate is empty; VasPlaquesCal reads the lines.
        /// </summary>
        public class VasPlaqueLines : GeoItem<VasPlaqueLinesFeature>
        {
            public VasPlaqueLines(ItemMeta meta, IMeasureItem parent = null) : base(meta, parent)
            {
            }

            #region public function
            /// <summary>
            /// Finished when restored with an existing feature and Waiting when given null; it
            /// accepts both and always returns true.
            /// </summary>
            protected override bool OnInitialize(VasPlaqueLinesFeature measuredFeature)
            {
                GeoFeature = measuredFeature;
                State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
                return true;
            }
            #endregion

            #region protected function

            /// <summary>
            /// Building a result feature from plain values is not supported for this item; it
            /// always throws.
            /// </summary>
            internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// 显示时回调
            /// </summary>
            /// <param name="args"></param>
            /// <returns></returns>
            protected override bool OnExecute(PointInfo args)
            {
                // Returns false for null input, or for a point from a visual area other than the
                // one the lines feature or the splitter lives in, so all lines stay on the
                // splitter's image.
                if (args != null)
                {
                    if(GeoFeature != null && GeoFeature.HostArea != null && GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }else if(Parent != null && Parent is VasPlaques && (Parent as VasPlaques).Splitter != null && (Parent as VasPlaques).Splitter.GeoFeature
                    != null && (Parent as VasPlaques).Splitter.GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }

                    // In Waiting, left clicks are refused and a right-button release starts a new
                    // line. The container is created on first use, the splitter picks the zone
                    // from the click point, and the line starts with both ends at that point.
                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.LButtonTrigger:
                            case PointAction.LButtonDoubleClick:
                                return false;
                            case PointAction.RButtonUp:
                                if (this.GeoFeature == null)
                                {
                                    this.GeoFeature = new VasPlaqueLinesFeature(this,args.XUnit, args.YUnit);
                                    this.GeoFeature.HostArea = args.VisualArea;
                                }
                                VasPlaqueSplitter splitter =((VasPlaques)Parent).Splitter;
                                int zoneIndex = splitter.GetCurrentLineZoneIndex(args.LogicPoint);
                                // The sequence index is one more than the lines already stored, so
                                // 4 existing lines give 5; OnUnExecuteOneStep relies on the newest
                                // line having the highest index.
                                var feature = new VasPlaqueLineFeature(args.LogicPoint,args.LogicPoint,zoneIndex,this.GeoFeature.LinesCount + 1,this,args.XUnit,args.YUnit);
                                GeoFeature.AddFeature(zoneIndex,feature);
                                feature.HostArea = args.VisualArea;
                                break;

                        }
                    }
                    else if (State == ItemStates.Running)
                    {
                        if (GeoFeature.HostArea != args.VisualArea)
                        {
                            return false;
                        }
                        else
                        {
                            switch (args.Action)
                            {
                                case PointAction.LButtonDoubleClick:
                                    break;
                                case PointAction.LButtonTrigger:
                                    GeoFeature.CurrentVasPlaqueLine.EndPoint = args.LogicPoint;
                                    break;
                                case PointAction.RButtonUp:
                                    GeoFeature.CurrentVasPlaqueLine.EndPoint = args.LogicPoint;
                                    break;
                            }
                        }
                    }
                    // Runs the lines item's own calculator, whose OnCalculate is empty.
                    if (this.GeoFeature != null)
                    {
                        this.Calculator.Calculate();
                    }

                    if (args.Action == PointAction.RButtonUp)
                    {

                        if (State == ItemStates.Waiting)
                        {
                            this.State = ItemStates.Running;
                            if (this.GeoFeature != null)
                                this.GeoFeature.CurrentVasPlaqueLine.ActivePointIndex = 1;


                        }
                        else if (State == ItemStates.Running)
                        {
                            this.State = ItemStates.Finished;
                            if(this.GeoFeature != null)
                                this.GeoFeature.CurrentVasPlaqueLine.ActivePointIndex = -1;
                            this.State = ItemStates.Waiting;
                        }
                    }
                    // True tells the caller the point was handled, even for actions that changed
                    // nothing.
                    return true;
                }
                return false;
            }
            /// <summary>
            /// 取消操作回调
            /// </summary>
            /// <param name="action"></param>
            internal override void OnUnExecute(UnExecuteAction action)
            {
                // OneStep removes only the newest line, AllSteps detaches every line and clears
                // Feature, GeometryOnly detaches the geometry but keeps Feature, and None does
                // nothing.
                switch (action)
                {
                    case UnExecuteAction.None:
                        break;
                    case UnExecuteAction.OneStep:
                        OnUnExecuteOneStep();
                        break;
                    case UnExecuteAction.AllSteps:
                        if (GeoFeature != null)
                        {
                            GeoFeature.DetachGeometry();
                        }
                        Feature = null;
                        break;
                    case UnExecuteAction.GeometryOnly:
                        if (GeoFeature != null)
                        {
                            GeoFeature.DetachGeometry();
                        }
                        break;
                }
            }

            protected override void OnUnExecuteOneStep()
            {
                if(GeoFeature != null)
                {
                    // Counted before removal, so undoing the last remaining line leaves an empty
                    // container; only a further undo, finding 0, detaches the container and sets
                    // GeoFeature to null.
                    int sequenceIndex = GeoFeature.FeaturesInZones.Sum(zoneLines => zoneLines.Value.Count);
                    //这里删除末尾的测量线
                    if (sequenceIndex > 0)
                    {
                        VasPlaqueLineFeature removeFeature = null;
                        int zoneIndex =-1;
                        // Searches each zone for the line with that index and records the zone it
                        // was found in.
                        foreach(var item in GeoFeature.FeaturesInZones)
                        {
                            foreach(var nextFeature in item.Value)
                            {
                                if(nextFeature.SequenceIndex == sequenceIndex)
                                {
                                    removeFeature = nextFeature;
                                    break;
                                }
                            }
                            if (removeFeature != null)
                            {
                                zoneIndex = item.Key;
                                break;
                            }
                        }

                        IList<VasPlaqueLineFeature> featuresInZeoneIndex;
                        if(removeFeature != null && GeoFeature.FeaturesInZones.TryGetValue(zoneIndex,out featuresInZeoneIndex) && featuresInZeoneIndex !=null)
                        {
                            if (GeoFeature.FeaturesInZones[zoneIndex].Contains(removeFeature))
                            {
                                GeoFeature.FeaturesInZones[zoneIndex].Remove(removeFeature);
                                // Undoing while a line is being drawn drops back to Waiting and
                                // clears CurrentVasPlaqueLine, so the next right-button release
                                // starts a fresh line.
                                if (State == ItemStates.Running)
                                {
                                    State = ItemStates.Waiting;
                                    GeoFeature.CurrentVasPlaqueLine = null;
                                }
                                // The parent recalculates with the line already out of
                                // FeaturesInZones, so its distance no longer counts; its geometry
                                // is detached afterwards.
                                if (Parent != null && Parent.Calculator != null)
                                    Parent.Calculator.Calculate();
                                removeFeature.DetachGeometry();
                            }
                        }
                    }
                    //如果当前没有测量线，删除此测量元素
                    if (sequenceIndex == 0)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                    }
                }
            }
            #endregion

            #region static function


            /// <summary>
            /// Rejects a null meta or one whose BaseType is not VasPlaqueLine with
            /// ArgumentException, then attaches the empty VasPlaqueLineCal.
            /// </summary>
            internal static VasPlaqueLines CreateVasPlaqueLine(ItemMeta meta, IMeasureItem parent)
            {
                if (meta == null || meta.BaseType != MeasureTypes.VasPlaqueLine)
                {
                    throw new ArgumentException();
                }

                VasPlaqueLines instance = new VasPlaqueLines(meta,parent);
                instance.Calculator = new VasPlaqueLineCal(instance);
                return instance;
            }

            #endregion

            #region VasPlaqueLineCal

            /// <summary>
            /// Declares a single "Distance" output with an empty OnCalculate; VasPlaquesCal reads
            /// this calculator's PrimaryOutput only for the unit its per-line distances take as
            /// TargetUnit.
            /// </summary>
            internal class VasPlaqueLineCal : Calculator<VasPlaqueLines>
            {
                protected internal override string[] SupportedOutputKeys
                {
                    get { return new[] { "Distance" }; }
                }
                public VasPlaqueLineCal(VasPlaqueLines item)
                    : base(item)
                {
                }

                public VasPlaqueLineCal()
                {
                }

                protected override void OnCalculate()
                {

                }
            }
            #endregion
        }

        /// <summary>
        /// Straight line that also records the splitter zone it was filed under and its 1-based
        /// creation order; the order names its result ("Distance_N") and is appended to its
        /// annotation.
        /// </summary>
        public class VasPlaqueLineFeature : StraightLineFeature
        {
            private static readonly string _typeName = "Measure.VasPlaqueLineFeature";
            protected override string TypeName { get { return _typeName; } }

            private int _sequenceIndex;
            public int ZoneIndex { get; set; }
            /// <summary>
            /// The setter only stores a changed value and raises nothing; the annotation is set
            /// once in the constructor, so changing the index later does not relabel the line.
            /// </summary>
            public int SequenceIndex
            {
                get { return _sequenceIndex; }
                set
                {
                    if (_sequenceIndex != value)
                    {
                        _sequenceIndex = value;
                    }
                }
            }
            /// <summary>
            /// The base receives an empty annotation, then " N" is appended to both annotation
            /// texts, e.g. " 2" for the second line.
            /// </summary>
            public VasPlaqueLineFeature(Point startPoint, Point endPoint, int zoneIndex,int sequenceIndex, IMeasureItem refItem, Unit xUnit, Unit yUnit)
                : base(startPoint, endPoint, refItem, xUnit, yUnit, "")
            {
                ZoneIndex = zoneIndex;
                SequenceIndex = sequenceIndex;
                this.Annotation += string.Format(" {0}", _sequenceIndex);
                this.BriefAnnotation += string.Format(" {0}", _sequenceIndex);
            }
            /// <summary>
            /// Used by ToObject, which fills the instance from XML.
            /// </summary>
            protected VasPlaqueLineFeature()
            {
            }

            /// <summary>
            /// Returns null for anything that is not a VasPlaqueLineFeature.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
            {
                var feature = obj as VasPlaqueLineFeature;
                if (feature != null)
                {
                    return feature.Serialize(xmlDocument);
                }
                return null;
            }
            /// <summary>
            /// Adds SequenceIndex and ZoneIndex as attributes on the base element; nothing is added
            /// if the base returns null.
            /// </summary>
            public override XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement refElement = base.Serialize(xmlDoc);
                if (refElement != null)
                {
                    refElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "SequenceIndex", this.SequenceIndex));
                    refElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ZoneIndex", this.ZoneIndex));
                }
                return refElement;
            }
            /// <summary>
            /// Missing attributes read as 0 for both indices; the constructor's annotation step
            /// does not run on this path.
            /// </summary>
            public override void Initailize(XmlElement xmlElement, object context)
            {
                base.Initailize(xmlElement, context);
                this.SequenceIndex = SerializeHelper.ParseAttributeValue(xmlElement, "SequenceIndex", 0);
                this.ZoneIndex = SerializeHelper.ParseAttributeValue(xmlElement,"ZoneIndex",0);
            }
            /// <summary>
            /// Returns null for a null element; otherwise a fresh instance is initialized with no
            /// context.
            /// </summary>
            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    VasPlaqueLineFeature obstetricCircumference = new VasPlaqueLineFeature();
                    obstetricCircumference.Initailize(xmlElement, null);
                    return obstetricCircumference;
                }
                return null;
                
            }
        }

        /// <summary>
        /// Container for every distance line of a VasPlaqueLines item, keyed by zone index. It
        /// keeps the line being drawn as CurrentVasPlaqueLine, and forwards detach, replay and
        /// result-index changes to every line it holds.
        /// </summary>
        public class VasPlaqueLinesFeature : GeometryFeature
        {
            private static readonly string _typeName = "Measure.VasPlaqueLinesFeature";
            protected override string TypeName { get { return _typeName; } }

            /// <summary>
            /// Replaced wholesale when zones are rebuilt, so a reference taken before a zone-count
            /// change points at the old map.
            /// </summary>
            public Dictionary<int,IList<VasPlaqueLineFeature>> FeaturesInZones { get; private set; }
            /// <summary>
            /// Set by AddFeature to the most recently added line, whose end point OnExecute moves
            /// while Running.
            /// </summary>
            public VasPlaqueLineFeature CurrentVasPlaqueLine { get; internal set; }
            /// <summary>
            /// Total lines across all zones, skipping null lists; 0 when the dictionary is null.
            /// </summary>
            internal int LinesCount
            {
                get
                {
                    if (FeaturesInZones == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return FeaturesInZones.Values.Where(x => x != null).Sum(x => x.Count);
                    }
                }
            }

            /// <summary>
            /// 当分隔符的区域发生变化时，重新构建FeaturesInZones
            /// </summary>
            public void ReCreatFeaturesInZonesByCurrentZoneChanged()
            {
                // Empty lists are created for zones 1..CurrentZoneCount (3 gives keys 1, 2, 3),
                // then each existing line is re-filed by its start point and its ZoneIndex
                // updated, keeping its sequence index. If Creator's parent is not VasPlaques, no
                // line is carried over and the map ends up empty.
                Dictionary<int, IList<VasPlaqueLineFeature>> newFeaturesInZone = new Dictionary<int, IList<VasPlaqueLineFeature>>();
                if(Creator!=null && Creator.Parent is VasPlaques)
                {
                    for (int i = 1, zoneIndex = ((VasPlaques)Creator.Parent).Splitter.GeoFeature.CurrentZoneCount; i <= zoneIndex; i++)
                    {
                        newFeaturesInZone.Add(i, new List<VasPlaqueLineFeature>());
                    }
                }
                //重新构建FeaturesInZones
                foreach (var keyValuePair in FeaturesInZones)
                {
                    if(Creator!=null && Creator.Parent is VasPlaques)
                    {
                        VasPlaqueSplitter splitter =(Creator.Parent as VasPlaques).Splitter;
                        if(splitter!=null)
                        {
                            foreach(var feature in keyValuePair.Value)
                            {
                                // The zone is decided by the start point alone, matching how
                                // OnExecute filed the line when it was created.
                                int zoneIndex =splitter.GetCurrentLineZoneIndex(feature.StartPoint);
                                feature.ZoneIndex = zoneIndex;
                                if (newFeaturesInZone.ContainsKey(zoneIndex) && newFeaturesInZone[zoneIndex] != null)
                                {
                                    newFeaturesInZone[zoneIndex].Add(feature);
                                }
                                else
                                {
                                    // A zone index outside 1..CurrentZoneCount still gets its own
                                    // list, so no line is dropped here.
                                    newFeaturesInZone[zoneIndex] = new List<VasPlaqueLineFeature> { feature };
                                }
                            }
                        }
                    }
                }
                // The new dictionary is swapped in only at the end, so the old one is enumerated
                // unchanged throughout the rebuild.
                FeaturesInZones = newFeaturesInZone;
            }


            /// <summary>
            /// Appends to the zone's list, creating it when missing or null, then gives the line
            /// this container's IndexInResults, makes the container its parent and makes it the
            /// current line. Initailize uses this too, so after loading, the last stored line is
            /// current.
            /// </summary>
            internal void AddFeature(int zoneIndex ,VasPlaqueLineFeature feature)
            {
                if(FeaturesInZones.ContainsKey(zoneIndex) && FeaturesInZones[zoneIndex] != null)
                {
                    FeaturesInZones[zoneIndex].Add(feature);
                }
                else
                {
                    FeaturesInZones[zoneIndex] = new List<VasPlaqueLineFeature> { feature };
                }
                feature.IndexInResults = this.IndexInResults;
                feature.Parent = this;
                this.CurrentVasPlaqueLine = feature;
            }

            public VasPlaqueLinesFeature(IMeasureItem refItem, Unit xUnit, Unit yUnit)
                : base(refItem, xUnit, yUnit)
            {
                // Starts empty, so AddFeature and LinesCount work even when no splitter has been
                // placed.
                FeaturesInZones = new Dictionary<int, IList<VasPlaqueLineFeature>>();
                if (refItem.Parent is VasPlaques && ((VasPlaques)refItem.Parent).Splitter != null && ((VasPlaques)refItem.Parent).Splitter.GeoFeature != null)
                {
                    // Zones are prefilled only when the parent is VasPlaques and its splitter is
                    // placed. A feature created through deserialization starts empty, and its zones
                    // come from the XML.
                    for (int i = 1, zoneIndex = ((VasPlaques)refItem.Parent).Splitter.GeoFeature.CurrentZoneCount; i <= zoneIndex; i++)
                    {
                        FeaturesInZones.Add(i,new List<VasPlaqueLineFeature>());
                    }
                }
            }

            /// <summary>
            /// Used by ToObject; the zones come only from the XML.
            /// </summary>
            public VasPlaqueLinesFeature()
            {
                FeaturesInZones = new Dictionary<int, IList<VasPlaqueLineFeature>>();
            }

            /// <summary>
            /// Detaches every line before clearing the map, and only then runs the base detach.
            /// </summary>
            protected override void OnDetachGeometry()
            {
                foreach (var nextFeaturesInZone in FeaturesInZones)
                {
                    foreach (var nextFeaturesInstance in nextFeaturesInZone.Value)
                    {
                        nextFeaturesInstance.DetachGeometry();
                    }
                }
                FeaturesInZones.Clear();
                base.OnDetachGeometry();
            }

            /// <summary>
            /// Writes one "Zone" element per non-empty zone with its zoneIndex attribute and its
            /// serialized lines; empty zones are not written, so they are absent after loading
            /// until the map is rebuilt.
            /// </summary>
            public override XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement featureElement = base.Serialize(xmlDoc);
                if (featureElement != null)
                {
                    XmlElement lines = xmlDoc.CreateElement("FeaturesInZone");
                    foreach (KeyValuePair<int, IList<VasPlaqueLineFeature>> nextFeaturesInZone in FeaturesInZones)
                    {
                        if (nextFeaturesInZone.Value != null && nextFeaturesInZone.Value.Count > 0)
                        {
                            XmlElement zone = xmlDoc.CreateElement("Zone");
                            zone.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "zoneIndex",nextFeaturesInZone.Key));
                            foreach (var nextFeature in nextFeaturesInZone.Value)
                            {
                                zone.AppendChild(SerializeHelper.Serialize(nextFeature, xmlDoc));
                            }
                            lines.AppendChild(zone);
                        }
                    }
                    featureElement.AppendChild(lines);
                }
                return featureElement;
            }

            /// <summary>
            /// Reads the "Zone" elements written by Serialize. A missing zoneIndex reads as -1 and
            /// that zone is skipped, and any child that does not deserialize to a
            /// VasPlaqueLineFeature is dropped.
            /// </summary>
            public override void Initailize(XmlElement xmlElement, object context)
            {
                base.Initailize(xmlElement, context);
                XmlNode nodeFeaturesInZone = xmlElement.SelectSingleNode("FeaturesInZone");
                if (nodeFeaturesInZone != null)
                {
                    foreach (XmlElement xmlZoneLines in nodeFeaturesInZone.ChildNodes)
                    {
                        int zoneIndex = SerializeHelper.ParseAttributeValue(xmlZoneLines, "zoneIndex", -1);
                        if (zoneIndex >= 0)
                        {
                            foreach (XmlElement nodeFeature in xmlZoneLines.ChildNodes)
                            {
                                // This container is passed as context to the deserializer;
                                // AddFeature then sets each line's parent and result index.
                                VasPlaqueLineFeature feature = SerializeHelper.DeSerialize(this, nodeFeature) as VasPlaqueLineFeature;
                                if (feature != null)
                                    this.AddFeature(zoneIndex,feature);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns null for anything that is not a VasPlaqueLinesFeature.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
            {
                var feature = obj as VasPlaqueLinesFeature;
                if (feature != null)
                {
                    return feature.Serialize(xmlDocument);
                }
                return null;
            }

            /// <summary>
            /// Returns null for a null element; otherwise a fresh container is filled from the XML
            /// with no context.
            /// </summary>
            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    VasPlaqueLinesFeature vasPlaqueLinesFeature = new VasPlaqueLinesFeature();
                    vasPlaqueLinesFeature.Initailize(xmlElement, null);
                    return vasPlaqueLinesFeature;
                }
                return null;
            }

            /// <summary>
            /// Replays the container's own geometry first, then each line on the same area.
            /// </summary>
            internal override void ReplayOnVisualArea(IVisualArea visualArea)
            {
                base.ReplayOnVisualArea(visualArea);
                foreach (KeyValuePair<int, IList<VasPlaqueLineFeature>> nextFeaturesInZone in FeaturesInZones)
                {
                    if (nextFeaturesInZone.Value != null)
                    {
                        foreach (VasPlaqueLineFeature nextFeaturesInstance in nextFeaturesInZone.Value)
                        {
                            nextFeaturesInstance.ReplayOnVisualArea(visualArea);
                        }
                    }
                }
            }
            /// <summary>
            /// Pushes a new result index to every line before the base handling runs.
            /// </summary>
            protected override void OnIndexInResultsChanged()
            {
                foreach (KeyValuePair<int, IList<VasPlaqueLineFeature>> nextFeaturesInZone in FeaturesInZones)
                {
                    if (nextFeaturesInZone.Value != null)
                    {
                        foreach (VasPlaqueLineFeature nextFeaturesInstance in nextFeaturesInZone.Value)
                        {
                            nextFeaturesInstance.IndexInResults = IndexInResults;
                        }
                    }
                }
                base.OnIndexInResultsChanged();
            }
        }

        #region BoundedLine

        /// <summary>
        /// Line A·x + B·y + C = 0 with optional coefficients; LineIndex numbers the divider lines
        /// from 1, in the left-to-right order they have before rotation.
        /// </summary>
        internal class LineEquation
        {
            public int LineIndex;
            public double? A;
            public double? B;
            public double? C;
            /// <summary>
            /// Signed value of the equation at a point: 0 on the line, with the sign telling the
            /// side. For x = 5 (A=1, B=0, C=-5), the point (3, 0) gives -2. Returns null if any
            /// coefficient is missing.
            /// </summary>
            public double? JudgeDeeply(Point point)
            {
                if (!A.HasValue || !B.HasValue || !C.HasValue)
                {
                    return null;
                }
                else
                {
                    return A * point.X + B * point.Y + C;
                }
            }
        }

        #endregion


        #region SplitterLine
        /// <summary>
        /// Item that places the zone divider: a left click drops its anchor, which also sets the
        /// horizontal reference line, and a right-button release completes it. Zones holds the zone
        /// count, and changing it rebuilds the divider lines and re-files the parent's distance
        /// lines.
        /// </summary>
        public class VasPlaqueSplitter : GeoItem<VasPlaqueSplitterFeature>
        {
            #region Constant

            /// <summary>
            /// Fallback option list and default, used when the meta has no "ZonesMeta" or "Zones"
            /// argument or an empty one.
            /// </summary>
            private const string ZonesMeta = "[1 2 3 4 5 6 7 8 9 10]";
            private const string ZonesDefaultValue = "3";

            #endregion

            /// <summary>
            /// Zone count chosen by the user; its Value is cast to int wherever it serves as a
            /// count.
            /// </summary>
            public FloatParameter Zones { get; private set; }

            /// <summary>
            /// 旋转线
            /// </summary>
            /// <param name="delta"></param>
            internal void Rotate(int delta)
            {
                // Ignored without a feature or for a zero delta. A step that would leave -60..60
                // degrees is refused rather than clamped, so at 55 a delta of 10 leaves the angle
                // at 55.
                if (GeoFeature != null)
                {
                    if (delta == 0)
                    {
                        return;
                    }
                    if (GeoFeature.Angle + delta > 60 || GeoFeature.Angle + delta < -60)
                        return;
                    GeoFeature.Angle += delta;
                }
            }

            /// <summary>
            /// Reads the option list and initial value from the meta arguments, falling back to the
            /// constants, then subscribes so zones and results follow the parameter.
            /// </summary>
            public VasPlaqueSplitter(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
            {
                string zones;
                if (!meta.TryGetArgValue("ZonesMeta", out zones) || string.IsNullOrEmpty(zones))
                {
                    zones = ZonesMeta;
                }

                string zonesValue;
                if (!meta.TryGetArgValue("Zones", out zonesValue) || string.IsNullOrEmpty(zonesValue))
                {
                    zonesValue = ZonesDefaultValue;
                }
                Zones = CreateArrayFloatParam("Zone#", zones, zonesValue);
                Zones.ValueChanged += OnZonesChanged;
            }

            /// <summary>
            /// Order matters. The splitter's CurrentZoneCount is updated first so its line
            /// equations match the new count. The parent's lines are then re-filed against those
            /// equations, and only then is the parent recalculated.
            /// </summary>
            private void OnZonesChanged(object sender, EventArgs e)
            {
                if (GeoFeature != null)
                {
                    GeoFeature.CurrentZoneCount = (int)Zones.Value;
                }

                VasPlaques vasParent = Parent as VasPlaques;
                if (vasParent != null)
                {
                    if (vasParent.DistanceLines != null && vasParent.DistanceLines.GeoFeature != null)
                    {
                        vasParent.DistanceLines.GeoFeature.ReCreatFeaturesInZonesByCurrentZoneChanged();
                    }
                }

                if (Parent != null && Parent.Calculator != null)
                {
                    Parent.Calculator.Calculate();
                }
            }



            /// <summary>
            /// Tests the point against the divider lines in LineIndex order and returns the first
            /// index whose value is 0 or negative; a point on the positive side of the last line
            /// belongs to the last zone. With 3 zones, values (+, −) give zone 2 and (+, +) give
            /// zone 3. Returns 1 without a feature, when a coefficient is missing, or when no rule
            /// matches.
            /// </summary>
            public int GetCurrentLineZoneIndex(Point startPoint)
            {
                if (GeoFeature != null && GeoFeature.SplitterLinesEuqation != null)
                {
                    foreach (var lineEquation in GeoFeature.SplitterLinesEuqation)
                    {
                        double? judgeReuslt = lineEquation.JudgeDeeply(startPoint);
                        if (judgeReuslt == null)
                        {
                            return 1;//默认返回1
                        }
                        judgeReuslt = lineEquation.JudgeDeeply(startPoint);
                        if (judgeReuslt <= 0 && judgeReuslt != null)
                        {
                            return lineEquation.LineIndex;
                        }

                        judgeReuslt = lineEquation.JudgeDeeply(startPoint);
                        if (judgeReuslt > 0 && judgeReuslt != null)
                        {
                            // The last line's index is the zone count minus one, so a point beyond
                            // it gets the zone count itself; Zones.Value is read here rather than
                            // the feature's CurrentZoneCount.
                            int lastLineIndex = (int)Zones.Value;
                            //如果点在最后一条线的右下角区域
                            if (lineEquation.LineIndex == lastLineIndex - 1)
                            {
                                return lastLineIndex;
                            }
                        }
                    }
                }
                return 1;
            }


            #region public function
            /// <summary>
            /// Finished when restored with an existing feature, Waiting when given null.
            /// </summary>
            protected override bool OnInitialize(VasPlaqueSplitterFeature measuredFeature)
            {
                GeoFeature = measuredFeature;
                State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
                return true;
            }
            #endregion

            #region protected function
            /// <summary>
            /// Removes the divider entirely rather than one step of it, then waits for input if
            /// this item is the root's selection and goes idle otherwise.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (GeoFeature != null)
                {
                    GeoFeature.DetachGeometry();
                }
                GeoFeature = null;
                Feature = null;
                State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
            }
            /// <summary>
            /// Builds a feature with a default point, fixed zone counts and no units, then stores
            /// every supplied value into its Values by key.
            /// </summary>
            internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
            {
                VasPlaqueSplitterFeature feature = new VasPlaqueSplitterFeature(new Point(), 10, 3, this, Unit.None, Unit.None);
                foreach (var pair in values)
                {
                    feature.Values[pair.Key] = pair.Value;
                }
                return feature;
            }
            /// <summary>
            /// 显示时回调
            /// </summary>
            /// <param name="args"></param>
            /// <returns></returns>
            protected override bool OnExecute(PointInfo args)
            {
                // Returns false for null input. A right-button release on a Finished divider
                // re-initializes it, keeping the feature only when AllowRepeatedlyMeasure, and
                // sets Waiting, so the same release also runs the Waiting branch below.
                if (args != null)
                {
                    if (State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.LButtonTrigger:
                            case PointAction.LButtonDoubleClick:
                                return false;
                            case PointAction.RButtonUp:
                                Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                                State = ItemStates.Waiting;
                                break;
                        }
                    }

                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.LButtonTrigger:
                                // Left clicks from a visual area whose mode is not among this
                                // item's supported modes are refused.
                                if (!BaseType.SupportedModes.Contains(args.VisualArea.Mode.ModeType))
                                {
                                    return false;
                                }
                                // On the first left click, the feature is created with the current
                                // zone count and, as maximum, the largest Zones option (10 for the
                                // defaults). HostArea and the boundary must be set before
                                // UpdateLineEquation, which does nothing without HostArea and
                                // builds the lines from that rectangle.
                                if (GeoFeature == null)
                                {
                                    GeoFeature = new VasPlaqueSplitterFeature(args.LogicPoint, (int)Zones.Value, (int)((ArrayMeta)Zones.Meta).Values.Max(),this, args.XUnit, args.YUnit);
                                    GeoFeature.HostArea = args.VisualArea;
                                    SetBoundary(args.VisualArea, GeoFeature);
                                    GeoFeature.UpdateLineEquation();
                                }
                                // Each later left click moves the anchor, which redraws the
                                // reference line.
                                GeoFeature.Point = args.LogicPoint;
                                break;
                            case PointAction.LButtonDoubleClick:
                                return false;
                            case PointAction.RButtonUp:
                                if (GeoFeature != null)
                                {
                                    GeoFeature.Point = args.LogicPoint;//设置rbutton之前先更新我们的点
                                    ((IGeoCalculator)Calculator).Calculate(args);
                                }
                                break;
                        }

                    }
                    // Only a release that finds a feature completes the divider; with no feature
                    // the item stays Waiting.
                    if (args.Action == PointAction.RButtonUp)
                    {
                        if (State == ItemStates.Waiting)
                        {
                            if (GeoFeature != null)
                            {
                                State = ItemStates.Finished;
                            }
                        }
                    }
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Picks the rectangle the divider spans. With a running zoom function, it uses the
            /// first of the two areas that GetVisualAreas returns; otherwise it uses the current
            /// area.
            /// </summary>
            private void SetBoundary(IVisualArea currentVisualArea,VasPlaqueSplitterFeature geoFeature)
            {
                IScanImage scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                IZoomFunction zoomFunction = scanImage.ActiveVisual.SupportedFunctions.TryGetItem("ZoomFunction") as IZoomFunction;
                if (zoomFunction != null && zoomFunction.Running)
                {
                    IVisualArea visualArea1, visualArea2;
                    zoomFunction.GetVisualAreas(currentVisualArea, out visualArea1, out visualArea2);
                    if (geoFeature != null)
                    {
                        geoFeature.SwitchBoundaryType(visualArea1);
                    }
                }
                else
                {
                    geoFeature.SwitchBoundaryType(currentVisualArea);
                }
            }
            #region static function

            /// <summary>
            /// 创建区域分割线项
            /// </summary>
            /// <param name="meta"></param>
            /// <param name="parent"></param>
            /// <returns></returns>
            internal static VasPlaqueSplitter CreateVasPlaqueSplitter(ItemMeta meta, IMeasureItem parent)
            {
                // Rejects a null meta or one whose BaseType is not VasPlaqueSplitter with
                // ArgumentException, then attaches VasPlaqueSplitterCal.
                if (meta == null || meta.BaseType != MeasureTypes.VasPlaqueSplitter)
                {
                    throw new ArgumentException();
                }

                VasPlaqueSplitter instance = new VasPlaqueSplitter(meta, parent);
                instance.Calculator = new VasPlaqueSplitterCal(instance);
                return instance;
            }

            #endregion

            #region PrimitiveCal

            /// <summary>
            /// 区域分割线计算器
            /// </summary>
            internal class VasPlaqueSplitterCal : Calculator<VasPlaqueSplitter>, IGeoCalculator
            {
                protected internal override string[] SupportedOutputKeys
                {
                    get { return new string[] { "Zones" }; }
                }

                public VasPlaqueSplitterCal(VasPlaqueSplitter item) : base(item)
                {
                }

                public VasPlaqueSplitterCal()
                {
                }

                /// <summary>
                /// The divider has no figures of its own; the point-driven overload below only
                /// forwards to the parent's calculator.
                /// </summary>
                protected override void OnCalculate()
                {
                }

                /// <summary>
                /// Called from OnExecute on a right-button release; it recalculates the parent so
                /// the zone statistics follow a moved divider.
                /// </summary>
                public void Calculate(PointInfo pointInfo)
                {
                    if (RefItem != null && RefItem.Parent != null && RefItem.Parent.Calculator != null)
                    {
                        RefItem.Parent.Calculator.Calculate();
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Geometry of the divider. InnerPoints[0] is the anchor, and points 1 and 2 are the ends
        /// of a reference line through it at Angle. The divider lines are spread across the
        /// boundary rectangle and rotated by Angle about its centre, with their clipped ends in
        /// SplitterLinesPoints. Changing the angle, zone count or anchor recomputes the geometry
        /// that depends on it.
        /// </summary>
        public class VasPlaqueSplitterFeature : GeometryFeature
        {
            private static readonly string _typeName = "Measure.VasPlaqueSplitterFeature";
            protected override string TypeName { get { return _typeName; } }

            private int _currentZoneCount;
            private NotificationList<Point> _splitterLinesPoints;
            /// <summary>
            /// Corners of the rectangle that the divider lines are clipped to, set by
            /// SwitchBoundaryType; all line geometry is measured against them.
            /// </summary>
            private Point _splitterAreaTopLef;
            private Point _splitterAreaBottomRight;
            /// <summary>
            /// Rotation in degrees; Rotate keeps it within -60..60.
            /// </summary>
            private int _angle;

            /// <summary>
            /// Reference line through the anchor at Angle, rewritten by UpdateHorizontalLinePoints.
            /// </summary>
            internal LineEquation HorizontalLineEuqation = new LineEquation();
            //分割线方程，条数为CurrentZoneCount-1
            internal List<LineEquation> SplitterLinesEuqation = new List<LineEquation>();
            internal Dictionary<string, LineEquation> RectangleLinesEquation = new Dictionary<string, LineEquation>();

            /// <summary>
            /// Endpoints in pairs, two for each divider line that crosses the rectangle, in
            /// LineIndex order.
            /// </summary>
            public IReadableList<Point> SplitterLinesPoints { get { return _splitterLinesPoints; } }
            /// <summary>
            /// A changed count rebuilds the divider lines before CurrentZoneCountChanged is raised,
            /// so handlers see the new geometry.
            /// </summary>
            public int CurrentZoneCount
            {
                get { return _currentZoneCount; }
                set
                {
                    if (_currentZoneCount != value)
                    {
                        _currentZoneCount = value;
                        UpdateLineEquation();

                        EventHandler handler = CurrentZoneCountChanged;
                        if (handler != null)
                        {
                            handler(this, EventArgs.Empty);
                        }
                    }
                }
            }
            /// <summary>
            /// Largest zone count offered by the options; it is stored and serialized with the
            /// feature.
            /// </summary>
            public int MaxZoneCount { get; protected set; }
            /// <summary>
            /// A changed angle recomputes both the divider lines and the reference line before
            /// AngleChanged is raised.
            /// </summary>
            public int Angle
            {
                get
                {
                    return _angle;
                }
                set
                {
                    if (_angle != value)
                    {
                        _angle = value;
                        UpdateLineEquation();
                        UpdateHorizontalLinePoints();

                        EventHandler handler = AngleChanged;
                        if (handler != null)
                        {
                            handler(this, EventArgs.Empty);
                        }
                    }
                }
            }
            /// <summary>
            /// The anchor is InnerPoints[0]; the reference line is recomputed on every set, even
            /// when the point is unchanged.
            /// </summary>
            public Point Point
            {
                get { return InnerPoints[0]; }
                set
                {
                    if (InnerPoints[0] != value)
                    {
                        InnerPoints[0] = value;
                    }
                    UpdateHorizontalLinePoints();
                }
            }
            
            /// <summary>
            /// Public delegate fields rather than events, so subscribers attach with += and a null
            /// field means nobody is listening.
            /// </summary>
            public EventHandler CurrentZoneCountChanged;
            public EventHandler AngleChanged;
            public EventHandler SplitterLinesPointsChanged;
            /// <summary>
            /// 设置虚线矩形框边界为map还是imageBoundary
            /// </summary>
            internal void SwitchBoundaryType(IVisualArea visualArea)
            {
                // Does nothing until HostArea is set. Uses the viewport's image boundary when it
                // is a LinearBoundary, otherwise the viewport region. No geometry is recomputed
                // here; OnExecute runs UpdateLineEquation afterwards.
                if (HostArea != null)
                {
                    var _imageBoundary = visualArea.ViewPort.ImageBoundary as LinearBoundary;
                    if (_imageBoundary != null)
                    {
                        _splitterAreaTopLef = _imageBoundary.TopLeft;
                        _splitterAreaBottomRight = _imageBoundary.BottomRight;
                    }
                    else
                    {
                        _splitterAreaTopLef = visualArea.ViewPort.Region.TopLeft;
                        _splitterAreaBottomRight = visualArea.ViewPort.Region.BottomRight;
                    }
                }
            }


            /// <summary>
            /// 更新这条横线的位置,更新角度和点时调用
            /// </summary>
            internal void UpdateHorizontalLinePoints()
            {
                // Writes the reference line as tan(Angle)·x − y + C = 0 through the anchor; for
                // Angle 0 and anchor (50, 30), A = 0, B = -1 and C = 30, i.e. y = 30. The first
                // call appends end points level with the anchor at the rectangle's left and right.
                // Later calls replace them with the line's crossings of the rectangle, or with
                // those level points when there are not exactly two crossings.
                if (InnerPoints != null && HostArea != null)
                {
                    Point newfirstPoint = new Point(_splitterAreaTopLef.X, this.InnerPoints[0].Y);
                    Point newsecondtPoint = new Point(_splitterAreaBottomRight.X, this.InnerPoints[0].Y);

                    //根据InnerPoints重新计算横线方程HorizontalLineEuqation
                    //通过计算重新得到InnerPoints中的其他点
                    double angle = this.Angle * Math.PI / 180;
                    // Angle 45 gives A = 1; Rotate keeps the angle within ±60 degrees, where the
                    // tangent stays finite.
                    HorizontalLineEuqation.A = Math.Tan(angle);
                    HorizontalLineEuqation.B = -1d;
                    HorizontalLineEuqation.C = InnerPoints[0].Y - HorizontalLineEuqation.A * InnerPoints[0].X;

                    if (InnerPoints.Count == 1)//针对第一次创建
                    {
                        InnerPoints.Add(newfirstPoint);
                        InnerPoints.Add(newsecondtPoint);
                    }
                    else if (InnerPoints.Count == 3)//第一次之后的调用
                    {
                        Point rectangleTopLeft = _splitterAreaTopLef;
                        Point rectangleBottomRisht = _splitterAreaBottomRight;
                        IList<Point> intersectionPoints = SplitterLinesPointsCalculator.GetIntersectionPointsInRectArea(rectangleTopLeft, rectangleBottomRisht, HorizontalLineEuqation);
                        if (intersectionPoints != null)
                        {
                            InnerPoints[1] = intersectionPoints[0];
                            InnerPoints[2] = intersectionPoints[1];
                        }
                        else
                        {
                            InnerPoints[1] = newfirstPoint;
                            InnerPoints[2] = newsecondtPoint;
                        }
                    }
                }
            }


            /// <summary>
            /// 根据角度和长度和ZoneCount重新计算斜分割线方程，修改分割线坐标集合
            /// </summary>
            internal void UpdateLineEquation()
            {
                // Works only when HostArea is set. Vertical lines are placed at equal steps across
                // the rectangle width, each is rotated by Angle about the rectangle centre and
                // given LineIndex i, and the clipped endpoints are then refreshed.
                if (HostArea != null && SplitterLinesEuqation != null)
                {
                    double rectangleBottom = _splitterAreaBottomRight.Y;
                    double rotateX = (_splitterAreaTopLef.X + _splitterAreaBottomRight.X) / 2;//旋转的中心X
                    double rotateY = (_splitterAreaTopLef.Y + _splitterAreaBottomRight.Y) / 2;//旋转的中心Y
                    // Sum of the corners' absolute x values, which is the width when the left edge
                    // is at or below 0 and the right edge at or above 0.
                    double rectangleLeft = Math.Abs(_splitterAreaBottomRight.X) + Math.Abs(_splitterAreaTopLef.X);

                    //构造分割线方程
                    //若线条数大于零，则SplitterLines包含分割线
                    //分别计算出线条端点坐标(两个点)，进而构造分割线，添加到SplitterLines集合中
                    SplitterLinesEuqation.Clear();
                    for (int i = 1; i < CurrentZoneCount; i++)
                    {
                        // For a rectangle from x = -100 to 100 with 4 zones, the width is 200, the
                        // steps are 50, 100 and 150, and the shifted positions are -50, 0 and 50.
                        double x = rectangleLeft / CurrentZoneCount * i;//第i条线的横向位置
                        LineEquation tempLine = new LineEquation();

                        Point point1 = new Point(x - rectangleLeft / 2, 0d);
                        Point point2 = new Point(x - rectangleLeft / 2, rectangleBottom);
                        // Two-point form through (x, 0) and (x, bottom): for x = -50 this gives A
                        // = bottom, B = 0 and C = 50·bottom, i.e. the line x = -50.
                        tempLine.A = point2.Y - point1.Y;
                        tempLine.B = point1.X - point2.X;
                        tempLine.C = point1.Y * point2.X - point1.X * point2.Y;
                        double angle = this.Angle * Math.PI / 180; //分割线旋转的角度

                        LineEquation rotateLineEquation = SplitterLinesPointsCalculator.GetRotateLineEquation(angle, rotateX, rotateY, tempLine);//得到旋转后的直线方程
                        // LineIndex runs 1..CurrentZoneCount−1, in the order
                        // GetCurrentLineZoneIndex walks the lines.
                        rotateLineEquation.LineIndex = i;

                        SplitterLinesEuqation.Add(rotateLineEquation);
                    }
                    //根据分割线方程更新分割线坐标，进而更新SplitterLines集合
                    UpdateSplitterLinePoints();
                }

            }

            /// <summary>
            /// 根据线条方程集合重新定义线条端点坐标集合
            /// </summary>
            private void UpdateSplitterLinePoints()
            {
                // Cleared and refilled from the equations; a line that does not cross the
                // rectangle at exactly two points adds nothing, so the list can hold fewer than
                // two points per line.
                _splitterLinesPoints.Clear();

                Point topleft = _splitterAreaTopLef;
                Point bottomright = _splitterAreaBottomRight;
                foreach (var nextspLine in SplitterLinesEuqation)
                {
                    IList<Point> result = SplitterLinesPointsCalculator.GetIntersectionPointsInRectArea(topleft, bottomright, nextspLine);
                    if (result != null)
                        _splitterLinesPoints.AddRange(result);
                }
            }

            #region events

            /// <summary>
            /// Relays any change of the endpoint list as SplitterLinesPointsChanged.
            /// </summary>
            private void OnSplitterLinesPointsChanged(object sender, CollectionChangedArgs<Point> e)
            {
                var handler = SplitterLinesPointsChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            #endregion

            #region public function

            /// <summary>
            /// Counts, the endpoint list and the anchor are set only when refItem is a
            /// VasPlaqueSplitter. CurrentZoneCount is assigned before _splitterLinesPoints exists;
            /// its setter reaches that list only through UpdateLineEquation, which needs HostArea.
            /// </summary>
            public VasPlaqueSplitterFeature(Point point, int currentZoneCount, int maxZoneCount, IMeasureItem refItem, Unit xUnit, Unit yUnit)
                : base(refItem, xUnit, yUnit)
            {
                var splitterItem = refItem as VasPlaqueSplitter;
                if (splitterItem != null)
                {
                    this.MaxZoneCount = maxZoneCount;
                    this.CurrentZoneCount = currentZoneCount;
                    _splitterLinesPoints = new NotificationList<Point>(OnSplitterLinesPointsChanged, 4);
                    InnerPoints.Add(point);
                }
            }
            /// <summary>
            /// Used by ToObject; creates the endpoint list so Initailize can append the stored
            /// points.
            /// </summary>
            protected VasPlaqueSplitterFeature()
            {
                _splitterLinesPoints = new NotificationList<Point>(OnSplitterLinesPointsChanged, 4);
            }


            #region transition
            /// <summary>
            /// Stores the angle, visibility and both counts as attributes, and each endpoint as a
            /// "SplitterPoint" child with x and y.
            /// </summary>
            public override XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement featureElement = base.Serialize(xmlDoc);
                if (featureElement != null)
                {
                    featureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Angle", this.Angle));
                    featureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsVisible", IsVisible));
                    featureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "CurrentZoneCount", CurrentZoneCount));
                    featureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MaxZoneCount", MaxZoneCount));


                    XmlElement splitterPoints = xmlDoc.CreateElement("SplitterLinesPoints");
                    foreach (Point point in SplitterLinesPoints)
                    {
                        XmlElement point_x_y = xmlDoc.CreateElement("SplitterPoint");
                        point_x_y.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x", point.X));
                        point_x_y.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y", point.Y));
                        splitterPoints.AppendChild(point_x_y);
                    }
                    featureElement.AppendChild(splitterPoints);
                }
                return featureElement;
            }

            public override void Initailize(XmlElement xmlElement, object context)
            {
                base.Initailize(xmlElement, context);
                // Missing attributes default to angle 0, visible, 3 zones and a maximum of 10.
                // Angle and CurrentZoneCount go through their setters, which rebuild lines only
                // when HostArea is set; the stored endpoints are then appended as saved.
                this.Angle = SerializeHelper.ParseAttributeValue(xmlElement, "Angle", default(int));
                this.IsVisible = SerializeHelper.ParseAttributeValue(xmlElement, "IsVisible", true);
                this.CurrentZoneCount = SerializeHelper.ParseAttributeValue(xmlElement, "CurrentZoneCount", 3);
                this.MaxZoneCount = SerializeHelper.ParseAttributeValue(xmlElement, "MaxZoneCount", 10);
                XmlNode splitterPoints = xmlElement.SelectSingleNode("SplitterLinesPoints");
                if (splitterPoints != null)
                {
                    foreach (XmlElement pointElement in splitterPoints.ChildNodes)
                    {
                        Point point = new Point(SerializeHelper.ParseAttributeValue(pointElement, "x", 0.0d),
                            SerializeHelper.ParseAttributeValue(pointElement, "y", 0.0d));
                        _splitterLinesPoints.Add(point);
                    }
                }
            }
            /// <summary>
            /// Returns null for anything that is not a VasPlaqueSplitterFeature.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
            {
                var feature = obj as VasPlaqueSplitterFeature;
                if (feature != null)
                {
                    return feature.Serialize(xmlDocument);
                }
                return null;
            }

            /// <summary>
            /// Returns null for a null element; otherwise a fresh feature is filled from the XML
            /// with no context.
            /// </summary>
            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    VasPlaqueSplitterFeature vasPlaqueSplitterFeature = new VasPlaqueSplitterFeature();
                    vasPlaqueSplitterFeature.Initailize(xmlElement, null);
                    return vasPlaqueSplitterFeature;
                }
                return null;
            }
            #endregion

            #endregion



        }
        #endregion

        #region SplitterLinesPointsCalculator
        /// <summary>
        /// 交点计算器
        /// </summary>
        internal class SplitterLinesPointsCalculator
        {
            /// <summary>
            /// 计算在矩形区域中的交点
            /// </summary>
            /// <param name="topleft"></param>
            /// <param name="bottomright"></param>
            /// <param name="lineEquation"></param>
            /// <returns></returns>
            internal static IList<Point> GetIntersectionPointsInRectArea(Point topleft, Point bottomright, LineEquation lineEquation)
            {
                // Intersects the line with the lines through the top, bottom, left and right
                // edges, in that order, and keeps the crossings inside the rectangle, returning
                // them only when exactly two remain. For the rectangle (0,0)-(100,80) and x = 50
                // (A=1, B=0, C=-50), the top and bottom tests give (50,0) and (50,80), while the
                // side tests divide by B = 0 and give infinities that fail IsInRect.
                double rectangleTop = topleft.Y;
                double rectangLeft = topleft.X;
                double rectangleRight = bottomright.X;
                double rectangleBottom = bottomright.Y;
                List<Point> result = new List<Point>();

                double downx, downy;
                Point downPoint;
                downx = (double)(-(lineEquation.B * rectangleTop + lineEquation.C) / lineEquation.A);
                downy = rectangleTop;
                downPoint = new Point(downx, downy);
                // A line through a corner can pass two edge tests at the same point, so more than
                // two entries collect and null is returned.
                if (IsInRect(downPoint, topleft, bottomright))
                {
                    result.Add(downPoint);
                }

                double upx, upy;
                Point upPoint;
                upx = (double)(-(lineEquation.B * rectangleBottom + lineEquation.C) / lineEquation.A);
                upy = rectangleBottom;
                upPoint = new Point(upx, upy);
                if (IsInRect(upPoint, topleft, bottomright))
                {
                    result.Add(upPoint);
                }

                double leftx, lefty;
                Point leftPoint;
                leftx = rectangLeft;
                lefty = (double)(-(lineEquation.A * rectangLeft + lineEquation.C) / lineEquation.B);
                leftPoint = new Point(leftx, lefty);
                if (IsInRect(leftPoint, topleft, bottomright))
                {
                    result.Add(leftPoint);
                }

                double rightx, righty;
                Point rightPoint;
                rightx = rectangleRight;
                righty = (double)(-(lineEquation.A * rectangleRight + lineEquation.C) / lineEquation.B);
                rightPoint = new Point(rightx, righty);
                if (IsInRect(rightPoint, topleft, bottomright))
                {
                    result.Add(rightPoint);
                }


                if (result.Count == 2)
                    return result;
                return null;
            }
            /// <summary>
            /// 计算并得到旋转后的直线
            /// </summary>
            /// <param name="angle"></param>
            /// <param name="rotateX"></param>
            /// <param name="rotateY"></param>
            /// <param name="oldLineEquation"></param>
            /// <returns></returns>
            internal static LineEquation GetRotateLineEquation(double angle, double rotateX, double rotateY, LineEquation oldLineEquation)
            {
                // Null input gives null. With B = 0, as for the lines UpdateLineEquation builds,
                // the normal (A, 0) becomes A·(cos θ, sin θ), and C keeps the equation's value at
                // (rotateX, rotateY) unchanged, which turns the line by θ about that centre. For θ
                // = 0 the same line comes back.
                if (oldLineEquation != null)
                {
                    LineEquation newLineEquation = new LineEquation();

                    newLineEquation.A = (oldLineEquation.A + oldLineEquation.B) * Math.Cos(angle);
                    newLineEquation.B = (oldLineEquation.A + oldLineEquation.B) * Math.Sin(angle);
                    newLineEquation.C = -(oldLineEquation.A + oldLineEquation.B) * (rotateX * Math.Cos(angle) + rotateY * Math.Sin(angle)) + oldLineEquation.A * rotateX + oldLineEquation.B * rotateY + oldLineEquation.C;

                    return newLineEquation;
                }
                else
                {
                    return null;
                }
            }
            /// <summary>
            /// 判断点是否在矩形区域内
            /// </summary>
            private static bool IsInRect(Point judgepoint, Point topleft, Point bottomright)
            {
                // Inclusive on all four edges, and expects topleft to hold the smaller x and y;
                // NaN fails every comparison, so it never passes.
                double rectangleTop = topleft.Y;
                double rectangLeft = topleft.X;
                double rectangleRight = bottomright.X;
                double rectangleBottom = bottomright.Y;

                if (judgepoint.X >= rectangLeft && judgepoint.X <= rectangleRight && judgepoint.Y >= rectangleTop && judgepoint.Y <= rectangleBottom)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
        #endregion
    }
}
