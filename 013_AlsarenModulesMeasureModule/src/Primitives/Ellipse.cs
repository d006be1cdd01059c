using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Services.SystemServices;
using Alsaren.Utilities;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// This class implement the measurement of Area&Perimeter or volume and it implement
    /// the behavior of a ellipse geometry feature.
    /// </summary>
    public class Ellipse : GeoItem<EllipseFeature>
    {
        /// <summary>
        /// Initializes a new instance of the Ellipse class.
        /// </summary>
        /// <param name="meta">
        /// The meta.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        public Ellipse(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        #region Method

        /// <summary>
        /// Initializes the Ellipse.
        /// </summary>
        /// <param name="measuredFeature">
        /// The measured passed in.
        /// </param>
        /// <returns>
        /// Return true when execute the method.
        /// </returns>
        protected override bool OnInitialize(EllipseFeature measuredFeature)
        {
            this.GeoFeature = measuredFeature;
            // A feature passed in is one loaded or reused, so it goes straight to Finished;
            // otherwise the item waits for its first click.
            this.State = this.GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;

            // Show system caliper
            CaliperExtension.ShowCaliper();

            return true;
        }

        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // Create the feature and copy the values.
            var ellipseFeature = new EllipseFeature(new Point(), this, Unit.Pixel, Unit.Pixel);
            foreach (var keyValuePair in values)
            {
                ellipseFeature.Values[keyValuePair.Key] = keyValuePair.Value;
            }

            return ellipseFeature;
        }

        /// <summary>
        /// Determine the two points are almost equal.
        /// </summary>
        /// <remarks>
        /// When two point which are so closed it is hard to quit a state to other state,
        /// the Miliseconds is 0.5, no reason.
        /// </remarks>
        /// <param name="pt1">
        /// The point1.
        /// </param>
        /// <param name="pt2">
        /// The point2.
        /// </param>
        /// <returns>
        /// Return the result of almost equal.
        /// </returns>
        public bool IsPointsAlmostEqual(Point pt1, Point pt2)
        {
            // Get the difference of pt1 and pt2.
            // This vector is the like the vector of a line which stand for a ruler.
            var vectorLine = pt1 - pt2;

            // Compute the distance from a point with the touch point.
            double distance = vectorLine.Length;
            // The 0.5 limit is in logical point units; a click that close to a stored point grabs
            // it as a handle.
            return distance < 0.5;
        }

        /// <summary>
        /// Mouse Event's Handle, from Idle to Waiting to Running to Finished to cycle.
        /// </summary>
        /// <param name="args">
        /// A mouse signal information parameter.
        /// </param>
        /// <returns>
        /// Return if the measurement is finished.
        /// </returns>
        protected override bool OnExecute(PointInfo args)
        {
            if (null == args)
            {
                return false;
            }

            // Enter a new measurement
            if (ItemStates.Finished == this.State)
            {
                switch (args.Action)
                {
                    case PointAction.MouseMoved:    // Only mouse motion, no key is pressed.
                    case PointAction.MouseLeftUp:   // Mouse left button up.
                        return false;
                    case PointAction.MouseDown:
                        // A click on an existing handle reopens the finished ellipse for editing
                        // rather than starting a new one.
                        if (this.GeoFeature != null)
                        {
                            for (int i = 0; i < this.GeoFeature.Points.Count; i++)
                            {
                                if (this.IsPointsAlmostEqual(this.GeoFeature.Points[i], args.LogicPoint))
                                {
                                    this.State = ItemStates.Running;
                                    this.GeoFeature.ReEditing = true;
                                    this.GeoFeature.ActivePointIndex = i;

                                    // Hide system caliper
                                    CaliperExtension.HideCaliper();
                                    // Returning here skips Initialize, so the feature and its
                                    // values survive the edit.
                                    return true;
                                }
                            }
                        }

                        this.Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);
                        this.State = ItemStates.Waiting;
                        break;
                }
            }

            if (ItemStates.Waiting == this.State)
            {
                switch (args.Action)
                {
                    case PointAction.MouseMoved:    // Only mouse motion, no key is pressed.
                    case PointAction.MouseLeftUp:   // Mouse left button up.
                        return false;
                    case PointAction.MouseDown:
                        // Create object
                        if (this.GeoFeature == null || this.GeoFeature.XUnit != args.XUnit || this.GeoFeature.YUnit != args.YUnit)
                        {
                            this.GeoFeature = new EllipseFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                        }
                        else
                        {
                            this.GeoFeature.Edit(args.LogicPoint);
                        }

                        // Drawing runs in two clicks: the first places the x axis start, the
                        // second fixes index 1, then index 2 sets the y axis.
                        this.GeoFeature.ActivePointIndex = 1;
                        this.GeoFeature.HostArea = args.VisualArea;

                        // Hide the system caliper
                        CaliperExtension.HideCaliper();

                        this.State = ItemStates.Running;
                        break;
                }
            }
            else if (ItemStates.Running == this.State)
            {
                // Condition for fix the measure port
                if (this.GeoFeature != null && this.GeoFeature.HostArea != args.VisualArea)
                {
                    return false;
                }

                switch (args.Action)
                {
                    case PointAction.MouseLeftUp:            // Ignore the mouse left button up
                        return false;

                    // If is re-editing, adjust keep yAxisLength
                    case PointAction.MouseMoved:
                        this.GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, this.GeoFeature.ReEditing);
                        break;

                    case PointAction.MouseDown:
                        if (this.GeoFeature.ReEditing)
                        {
                            this.GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, this.GeoFeature.ReEditing);
                            // Re-editing ends on one click, because only the grabbed handle was
                            // moving.
                            this.GeoFeature.Points[this.GeoFeature.ActivePointIndex].SynchToMainMonitorScreen(args.VisualArea);
                            this.GeoFeature.ActivePointIndex = -1;
                            this.GeoFeature.ReEditing = false;
                            this.State = ItemStates.Finished;
                            CaliperExtension.ShowCaliper();
                        }
                        else if (this.GeoFeature.ActivePointIndex == 1)
                        {
                            this.GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, this.GeoFeature.ReEditing);
                            // Switching to index 2 makes the next moves go to the y axis branch of
                            // AdjustPoints.
                            this.GeoFeature.ActivePointIndex = 2;
                            this.GeoFeature.Points[2].SynchToMainMonitorScreen(args.VisualArea);
                        }
                        else if (this.GeoFeature.ActivePointIndex == 2)
                        {
                            this.GeoFeature.Points[this.GeoFeature.ActivePointIndex].SynchToMainMonitorScreen(args.VisualArea);
                            this.GeoFeature.ActivePointIndex = -1;
                            this.GeoFeature.ReEditing = false;
                            this.State = ItemStates.Finished;
                            CaliperExtension.ShowCaliper();
                        }

                        break;
                }
            }

            // Calculate the area and perimeter
            if (this.GeoFeature != null && 4 == this.GeoFeature.Points.Count)
            {
                this.Calculator.Calculate();
            }

            return true;
        }

        /// <summary>
        /// Undos the measurement.
        /// </summary>
        /// <remarks>
        /// Like ctrl + z to clear all measurement data.
        /// </remarks>
        protected override void OnUnExecuteOneStep()
        {
            // Undo removes the whole ellipse in a single step; there is no partial undo of just
            // the y axis.
            if (this.GeoFeature != null)
            {
                this.GeoFeature.DetachGeometry();
            }

            this.GeoFeature = null;
            this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
        }

        /// <summary>
        /// Deactivates the item.
        /// </summary>
        /// <remarks>
        /// When switch a parameter group, it call the function of the 'old' parameter group item.
        /// The item execute deactiveted action, this function change its state into idle.
        /// </remarks>
        protected internal override void OnDeActivate()
        {
            if (this.GeoFeature != null)
            {
                // The re-edit flag is cleared so that a later activation starts a new drawing and
                // does not resume a half-finished edit.
                this.GeoFeature.ReEditing = false;
            }

            base.OnDeActivate();
        }
        #endregion

        internal static Ellipse CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            var ellipse = new Ellipse(meta, parent);
            ellipse.Calculator = new AreaPerimeterCal(ellipse);
            return ellipse;
        }

        internal static Ellipse CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            var ellipse = new Ellipse(meta, parent);
            ellipse.Calculator = new VolumeEllipseCal(ellipse);
            return ellipse;
        }

        internal class VolumeEllipseCal : VolumeCalBase<Ellipse>
        {
            public VolumeEllipseCal(Ellipse ellipse)
                : base(ellipse)
            {
            }

            internal VolumeEllipseCal()
            {
            }

            protected override void OnCalculate()
            {
                if (this.RefItem.GeoFeature != null)
                {
                    double longAxis = this.RefItem.GeoFeature.XAxisLength;
                    double shortAxis = this.RefItem.GeoFeature.YAxisLength;
                    double maxAxis = Math.Max(longAxis, shortAxis);
                    double minAxis = Math.Min(longAxis, shortAxis);
                    // 0.5235987755982988 is π/6, so the volume is π/6·L·W·W, with the longer axis
                    // used once and the shorter axis twice.
                    double volume = 0.5235987755982988d * maxAxis * minAxis * minAxis;
                    this.RefItem.GeoFeature.UpdateValue(this.PrimaryOutput, this.RoundValue(volume, this.GetResultDigits(this.PrimaryOutput)), Infrastructure.Enums.Unit.ml, true);
                }
            }
        }

        internal class AreaPerimeterCal : AreaPerimeterCalBase<Ellipse>
        {
            public AreaPerimeterCal(Ellipse ellipse)
                : base(ellipse)
            {
            }

            internal AreaPerimeterCal()
            {
            }

            protected override void OnCalculate()
            {
                // The old values are cleared first so an output no longer in Outputs does not keep
                // a stale number.
                this.RefItem.GeoFeature.Values.Clear();

                foreach (var outputItem in this.Outputs)
                {
                    if (string.Equals(outputItem.Name, "Area"))
                    {
                        var area = (float)this.RefItem.GeoFeature.Area;
                        // The area unit is square mm only when XUnit is MM; any other unit falls
                        // back to square cm.
                        this.RefItem.GeoFeature.UpdateValue(outputItem, this.RoundValue(area, this.GetResultDigits(this.PrimaryOutput)), this.RefItem.GeoFeature.XUnit == Unit.mm ? Unit.mm2 : Unit.cm2, true);
                    }
                    else if (string.Equals(outputItem.Name, "Perimeter"))
                    {
                        var perimeter = (float)this.RefItem.GeoFeature.Circumference;
                        this.RefItem.GeoFeature.UpdateValue(outputItem, this.RoundValue(perimeter, this.GetResultDigits(this.PrimaryOutput)), this.RefItem.GeoFeature.XUnit, true);
                    }
                }

            }
        }
    }
}
