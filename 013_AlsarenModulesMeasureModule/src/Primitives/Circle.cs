using System.Linq;
using System.Windows;

using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// This class define behavior of a circle geometry feature and implement the measurement of strain.
    /// </summary>
    public class Circle : Ellipse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Circle"/> class.
        /// </summary>
        /// <param name="meta">
        /// The meta.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        public Circle(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        /// <summary>
        ///  Overrides the behavior of Circle, add action of hiding the system calipers 
        ///  on screen and calling the base class's implementation.
        /// </summary>
        /// <param name="measuredFeature">
        /// The measured Feature.
        /// </param>
        /// <returns>
        /// Return true or false.
        /// </returns>
        protected override bool OnInitialize(EllipseFeature measuredFeature)
        {
            // Unlock the caliper
            CaliperExtension.UnlockCaliper();
            // The caliper is unlocked and shown before the base call so it is visible while the
            // item waits for its first click; Running hides it again.
            CaliperExtension.ShowCaliper();
            return base.OnInitialize(measuredFeature);
        }

        /// <summary>
        /// Handles mouse signal's action
        /// MouseDown & MouseMove & MouseUp & Only Mouse motion
        /// </summary>
        /// <remarks>
        /// State from Idle to Waiting to Running to Finished and then comes a cycle state. 
        /// Can react different behaviors according to different state.
        /// </remarks>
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
                        // With repeated measuring the old feature is passed back and reused, so
                        // the next click edits it in place instead of allocating a new one.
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
                        // Index 1 is the x axis end, so the following moves drag that end while
                        // point 0 stays on the first click.
                        this.GeoFeature.ActivePointIndex = 1;

                        // Hide the system caliper
                        CaliperExtension.HideCaliper();

                        this.State = ItemStates.Running;
                        this.GeoFeature.HostArea = args.VisualArea;
                        break;
                }
            }
            else if (ItemStates.Running == this.State)
            {
                // Condition for fix the measure port
                if (this.GeoFeature.HostArea != args.VisualArea)
                {
                    return false;
                }

                switch (args.Action)
                {
                    // Ignore mouse left button up
                    case PointAction.MouseLeftUp:
                        return false;

                    // Adjust the points while the mouse moves
                    case PointAction.MouseMoved:
                        // The false argument means the y axis always follows the x axis length,
                        // which keeps the shape a circle.
                        this.GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, false);
                        break;

                    // Finish the measurement
                    case PointAction.MouseDown:
                        this.GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, false);
                        // An index of -1 means no handle is active, so later moves leave the
                        // points alone.
                        this.GeoFeature.ActivePointIndex = -1;
                        this.State = ItemStates.Finished;
                        CaliperExtension.ShowCaliper();
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Undoes the measurement.
        /// </summary>
        /// <remarks>
        /// Like ctrl + z to clear all measurement data.
        /// </remarks>
        protected override void OnUnExecuteOneStep()
        {
            // Clear all data.
            if (ItemStates.Finished == this.State)
            {
                if (this.GeoFeature != null)
                {
                    this.GeoFeature.DetachGeometry();
                }
                
                this.GeoFeature = null;
                this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                CaliperExtension.ShowCaliper();
            }
            else if (ItemStates.Running == this.State)
            {
                if (null != this.GeoFeature)
                {
                    // An x axis of 0.001 or less counts as nothing drawn, so undo removes the
                    // feature instead of restarting it.
                    if (this.GeoFeature.XAxisLength <= 0.001)
                    {
                        this.GeoFeature.DetachGeometry();
                        this.GeoFeature = null;
                        this.State = (this.Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                        CaliperExtension.ShowCaliper();
                    }
                    else
                    {
                        // Collapsing every point onto point 0 keeps the start click and lets the
                        // user drag the edge again.
                        this.GeoFeature.Edit(this.GeoFeature.Points[0]);
                        this.GeoFeature.Points[0].SynchToMainMonitorScreen(this.GeoFeature.HostArea);
                        this.GeoFeature.ActivePointIndex = 1;
                    }
                }
            }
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
            base.OnDeActivate();

            // Show system caliper
            CaliperExtension.ShowCaliper();

            if (this.GeoFeature != null)
            {
                this.GeoFeature.ActivePointIndex = -1;
            }
        }

        /// <summary>
        /// When measurement is undo, the item be unselected.
        /// </summary>
        /// <remarks>
        /// Call it when we quit current measurement(just as Escape key down).
        /// </remarks>
        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();

            // Show system caliper
            CaliperExtension.ShowCaliper();

            if (this.GeoFeature != null)
            {
                this.GeoFeature.ActivePointIndex = -1;
            }
        }

        /// <summary>
        /// Factory for the strain tool; every strain circle is built here so the StrainCal
        /// calculator is attached.
        /// </summary>
        internal static Circle CreateStrain(ItemMeta meta, IMeasureItem parent)
        {
            var circle = new Circle(meta, parent);
            circle.Calculator = new StrainCal(circle);
            return circle;
        }

        internal class StrainCal : Calculator<Ellipse>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return StrainKeys; }
            }

            public StrainCal(Ellipse ellipse)
                : base(ellipse)
            {
            }

            internal StrainCal()
            {
            }

            protected override void OnCalculate()
            {
                if (this.RefItem.GeoFeature != null && this.RefItem.GeoFeature.HostArea != null)
                {
                    double strainValue = double.NaN;
                    // Until the circle is Finished the value stays NaN, so the output shows no
                    // strain while the shape is still being dragged.
                    if (this.RefItem.State == ItemStates.Finished)
                    {
                        IVisual visual = this.RefItem.GeoFeature.HostArea.OriginalVisual;
                        // Only a visual that supports the elastography function returns a
                        // calculator here; any other image leaves the value as NaN.
                        var elasto = visual.SupportedFunctions.TryGetItem(Alsaren.DataManager.Infrastructure.N.EI) as IElastoImageCalculate;
                        if (elasto != null)
                        {
                            // Only the two x axis ends are passed, because for a circle they fix
                            // both the center and the radius.
                            var points = new Point[2] { this.RefItem.GeoFeature.Points[0], this.RefItem.GeoFeature.Points[1] };
                            // The result is multiplied by 100 to give a percent, so an average of
                            // 0.0123 is stored as 1.23 %.
                            strainValue = elasto.ComputeStrain(this.RefItem.GeoFeature.HostArea, System.Array.ConvertAll(points, x => (Alsaren.DataTypes.DPoint)x), GeometryType.Circle).DefaultIfEmpty(double.NaN).Average() * 100;
                        }
                    }
                    this.RefItem.GeoFeature.UpdateValue(this.PrimaryOutput, this.RoundValue(strainValue, 2), Alsaren.Infrastructure.Enums.Unit.percent, true);
                }
            }

            internal static readonly string StrainKey = "Strain";

            private static readonly string[] StrainKeys = new string[] { StrainKey };
        }
    }
}
