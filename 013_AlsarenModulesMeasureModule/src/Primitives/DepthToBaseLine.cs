/*
 * Measures a point's depth relative to a baseline ray. It does this with two child items built
 * from the meta: a Ray for the baseline and a Location for the point. The factory checks the meta
 * and then attaches DistanceToRayCal. That calculator writes the signed perpendicular offset of
 * the point from the ray into the parent feature. On deactivation, an unfinished top-level
 * measurement is deleted and fully undone if no depth point has been placed.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// This class implement the measurement of distance to baseline.
    /// </summary>
    internal class DepthToBaseLine : ProtocolItem
    {
        #region Properties

        public Ray BaseLine { get; private set; }

        public Location Depth { get; private set; }

        #endregion

        #region Constructors and Destructors

        internal DepthToBaseLine(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            this.SupportRetain = false;
            // Children come from the meta entries keyed "Baseline" and "Depth". They are added to
            // ChildItems in that order: baseline, then depth.
            this.BaseLine = meta.ChildItems["Baseline"].CreateItem(this) as Ray;
            this.Depth = meta.ChildItems["Depth"].CreateItem(this) as Location;
            this.ChildItems.Add(this.BaseLine);
            this.ChildItems.Add(this.Depth);
        }

        #endregion

        #region Methods

        internal static DepthToBaseLine CreateDepthToBaseLine(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects a null meta or one of another base type with ArgumentException, before any
            // child is built.
            if (meta == null || (meta.BaseType != MeasureTypes.DepthToBaseLine))
            {
                throw new System.ArgumentException();
            }

            var depthToBaseLine = new DepthToBaseLine(meta, parent);
            depthToBaseLine.Calculator = new DistanceToRayCal(depthToBaseLine);
            return depthToBaseLine;
        }

        protected internal override void OnDeActivate()
        {
            // Runs only when the item is unfinished, the depth point is missing, and the feature
            // exists with no parent. The feature is then deleted through the measure service and
            // every step is undone, before base deactivation runs.
            if (this.State != ItemStates.Finished && this.Depth.GeoFeature == null && this.Feature != null && this.Feature.Parent == null)
            {
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(this.Feature);
                this.UnExecute(UnExecuteAction.AllSteps);
            }

            base.OnDeActivate();
        }

        #endregion

        internal class DistanceToRayCal : Calculator<DepthToBaseLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Distance" }; }
            }

            public DistanceToRayCal(DepthToBaseLine item)
                : base(item)
            {
            }

            public DistanceToRayCal()
            {
            }

            protected override void OnCalculate()
            {
                if (this.RefItem.Feature != null)
                {
                    // Stays NaN when either child has no geometry yet, and NaN is still written as
                    // the result.
                    double distance = double.NaN;
                    if (this.RefItem.Depth.GeoFeature != null && this.RefItem.BaseLine.GeoFeature != null)
                    {
                        var isReverse = this.RefItem.BaseLine.GeoFeature.IsReverse;
                        var point = this.RefItem.Depth.GeoFeature.Point;
                        var rayStartpoint = this.RefItem.BaseLine.GeoFeature.Point;
                        var rayAngle = this.RefItem.BaseLine.GeoFeature.Angle;
                        var matrix = new Matrix();
                        // Rotates the point about the ray start so the ray lies along X; the new Y
                        // offset is the signed distance. Example: start (0,0), angle 90, not
                        // reversed, point (5,0) rotates by -90 to (0,-5), giving -5.
                        matrix.RotateAt((isReverse ? 1 : -1) * rayAngle, rayStartpoint.X, rayStartpoint.Y);
                        distance = matrix.Transform(point).Y - rayStartpoint.Y;
                    }

                    // Rounded with the calculator's default digits and reported in mm.
                    this.RefItem.Feature.UpdateValue(this.PrimaryOutput, this.RoundValue(distance), Alsaren.Infrastructure.Enums.Unit.mm, true);
                }
            }
        }
    }
}
