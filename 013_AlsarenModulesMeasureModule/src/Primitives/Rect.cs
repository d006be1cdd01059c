/*
 * Turns pointer input into a rectangle on the image and runs a calculator after each accepted
 * input. The constructor picks one of two handlers. In ROI mode the first click anchors a corner,
 * Adjust input stretches the rectangle, and a second click completes it. In image-selector mode
 * the first click completes it at once. The factory methods pair the item with a calculator.
 * RectCal forwards to the parent's calculator, while the two auto calculators send the rectangle's
 * corners to an AutoOBFunction, keep the geometries it returns as child features and publish one
 * mm value. GeoFeature and State are shared by all of these, and State moves from Waiting to
 * Running to Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class Rect : GeoItem<RectFeature>
    {
        /// <summary>
        /// The handler is fixed here. Image-selector mode is on if the caller asks for it or if the
        /// meta argument "IsImageSelector" is true, and the argument defaults to false.
        /// </summary>
        public Rect(ItemMeta meta, IMeasureItem parent = null, bool imageSelector = false) : base(meta, parent) {
            _onExecute = ROIOnExecute;
            this._imageSelector = imageSelector || meta.GetArgValue("IsImageSelector", false);
            if (_imageSelector)
            {
                _onExecute = ImageSelectorOnExecute;
            }
        }

        /// <summary>
        /// Builds a feature at the default point (0,0) with pixel units and copies every given
        /// key/value into its Values dictionary. ShowRootFeature is the opposite of image-selector
        /// mode.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values) {
            var feature = new RectFeature(new Point(), this, Unit.Pixel, Unit.Pixel, !_imageSelector);
            foreach (var value in values) {
                (feature.Values as NotifyDictionary<ValueBase>)[value.Key] = value.Value;
            }
            return feature;
        }

        /// <summary>
        /// A null feature leaves the item Waiting for input, and a supplied feature marks it
        /// Finished. The method always reports success.
        /// </summary>
        protected override bool OnInitialize(RectFeature measuredFeature) {
            GeoFeature = measuredFeature;
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            return true;
        }

        protected override bool OnExecute(PointInfo args) {
            return _onExecute(args);
        }

        protected override void OnExecuted(PointInfo args) {
        }

        /// <summary>
        /// Undo does nothing when no feature exists. Otherwise it removes the drawn geometry and
        /// drops the feature. The item goes back to Waiting if the root still has it selected, and
        /// to Idle if not.
        /// </summary>
        protected override void OnUnExecuteOneStep() {
            if (GeoFeature != null) {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
            }
        }

        /// <summary>
        /// Returns false, meaning the input was not consumed, for null args or for any state other
        /// than Waiting, Running or Finished.
        /// </summary>
        private bool ROIOnExecute(PointInfo args) {
            if (args != null && (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished)) {
                // A finished rectangle ignores Adjust and Pick. A Replace click restarts it: the
                // current feature is kept only when AllowRepeatedlyMeasure is set, and State is
                // then forced to Waiting whatever Initialize left, so the Waiting block below
                // treats the click as a new first corner.
                if (State == ItemStates.Finished) {
                    switch (args.Action) {
                        case PointAction.Adjust:
                        case PointAction.Pick:
                            return false;
                        case PointAction.Replace:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            break;
                    }
                }
                if (State == ItemStates.Waiting) {
                    switch (args.Action) {
                        case PointAction.Adjust:
                        case PointAction.Pick:
                            return false;
                        case PointAction.Replace:
                            // A new feature is created when none exists or when the click's axis
                            // units differ from the kept feature's units. Otherwise Edit collapses
                            // the existing one onto the point and clears its children.
                            if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit) {
                                GeoFeature = new RectFeature(args.LogicPoint, this, args.XUnit, args.YUnit, !_imageSelector);
                            }
                            else {
                                GeoFeature.Edit(args.LogicPoint);
                            }
                            // HostArea records the visual area the rectangle started in. The
                            // Running branch compares later input against it.
                            GeoFeature.HostArea = args.VisualArea;
                            break;
                    }
                }
                else if (State == ItemStates.Running) {
                    // Input from a different visual area is rejected while dragging, so one
                    // rectangle never spans two areas.
                    if (GeoFeature.HostArea != args.VisualArea) {
                        return false;
                    }
                    switch (args.Action) {
                        case PointAction.Replace:
                            GeoFeature.IsCompleted = true;
                            break;
                        case PointAction.Adjust:
                            GeoFeature.AdjustPoints(args.LogicPoint);
                            break;
                    }
                }
                // Calculation runs after every accepted input, Adjust moves included, so values
                // follow the drag.
                if (GeoFeature != null) {
                    Calculator.Calculate();
                }
                // State advances only after calculation. Example: click 1 moves Waiting to
                // Running, and the feature is still incomplete, so it stays Running. Moves call
                // AdjustPoints. Click 2 sets IsCompleted in the Running branch, so this same call
                // moves to Finished, and an ActivePointIndex of -1 clears the active handle.
                if (args.Action == PointAction.Replace) {
                    if (State == ItemStates.Waiting || State == ItemStates.Finished) {
                        State = ItemStates.Running;
                    }
                    if (State == ItemStates.Running && GeoFeature != null && GeoFeature.IsCompleted) {
                        State = ItemStates.Finished;
                        GeoFeature.ActivePointIndex = -1;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same gatekeeping as ROIOnExecute, but there is no Running stage, no area check
        /// and no Adjust handling. A single Replace click creates a completed rectangle and
        /// finishes the item.
        /// </summary>
        private bool ImageSelectorOnExecute(PointInfo args) {
            if (args != null && (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished)) {
                if (State == ItemStates.Finished) {
                    switch (args.Action) {
                        case PointAction.Adjust:
                        case PointAction.Pick:
                            return false;
                        case PointAction.Replace:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            break;
                    }
                }
                if (State == ItemStates.Waiting) {
                    switch (args.Action) {
                        case PointAction.Adjust:
                        case PointAction.Pick:
                            return false;
                        case PointAction.Replace:
                            if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit) {
                                GeoFeature = new RectFeature(args.LogicPoint, this, args.XUnit, args.YUnit, !_imageSelector);
                            }
                            else {
                                GeoFeature.Edit(args.LogicPoint);
                            }
                            GeoFeature.IsCompleted = true;// 感兴趣区域
                            GeoFeature.HostArea = args.VisualArea;
                            break;
                    }
                }
                if (GeoFeature != null) {
                    Calculator.Calculate();
                }
                // IsCompleted was set in the Waiting branch, so the click that creates the
                // rectangle is also the one that finishes it.
                if (args.Action == PointAction.Replace) {//单击事件
                    if (GeoFeature != null && GeoFeature.IsCompleted) {
                        State = ItemStates.Finished;
                        GeoFeature.ActivePointIndex = -1;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a meta whose base type is Rect and throws ArgumentException otherwise. The mode
        /// comes from the meta argument only.
        /// </summary>
        internal static Rect Creat(ItemMeta meta, IMeasureItem parent) {
            if (meta == null || meta.BaseType != MeasureTypes.Rect) {
                throw new ArgumentException();
            }
            Rect rect = new Rect(meta, parent);
            rect.Calculator = new RectCal(rect);
            return rect;
        }

        /// <summary>
        /// Auto-perimeter items are always in image-selector mode, so one click sends the area to
        /// the auto calculator.
        /// </summary>
        internal static Rect CreateAutoPerimeter(ItemMeta meta, IMeasureItem parent) {
            if (meta == null || meta.BaseType != MeasureTypes.AutoPerimeter) {
                throw new ArgumentException();
            }
            Rect rect = new Rect(meta, parent, true);
            rect.Calculator = new AutoPerimeterCal(rect);
            return rect;
        }

        /// <summary>
        /// Auto-distance items are also always in image-selector mode, and they use
        /// AutoDistanceCal.
        /// </summary>
        internal static Rect CreateAutoDistance(ItemMeta meta, IMeasureItem parent) {
            if(meta == null || meta.BaseType != MeasureTypes.AutoOBDistance) {
                throw new ArgumentException();
            }
            Rect rect = new Rect(meta, parent, true);
            rect.Calculator = new AutoDistanceCal(rect);
            return rect;
        }

        private readonly bool _imageSelector;
        /// <summary>
        /// Set only in the constructor, to ROIOnExecute or ImageSelectorOnExecute.
        /// </summary>
        private Func<PointInfo, bool> _onExecute;

        internal class RectCal : Calculator<Rect>
        {
            /// <summary>
            /// Declares no outputs of its own. OnCalculate hands off to the parent's calculator,
            /// which derives values from this rectangle.
            /// </summary>
            protected internal override string[] SupportedOutputKeys => new string[] {};

            public RectCal(Rect item) : base(item) {
            }

            public RectCal() {
            }

            protected override void OnCalculate() {
                RefItem.Parent.Calculator.Calculate();
            }
        }

        internal class AutoPerimeterCal : Calculator<Rect>
        {
            protected internal override string[] SupportedOutputKeys { get { return new string[] { "Perimeter" }; } }

            public AutoPerimeterCal(Rect item) : base(item) {
            }

            public AutoPerimeterCal() {
            }

            protected override void OnCalculate() {
                // Returns without publishing anything when there is no item or no rectangle yet.
                if (this.RefItem == null || this.RefItem.GeoFeature == null) {
                    return;
                }
                // NaN is published whenever the rectangle is incomplete, has no host visual, or
                // that visual offers no AutoOBFunction.
                float val = float.NaN;
                RectFeature rect = this.RefItem.GeoFeature;
                if (rect.IsCompleted && rect.HostArea != null && rect.HostArea.OriginalVisual != null) {
                    var func = rect.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoOBFunction") as AutoOBFunction;
                    if (func != null) {
                        DataManager.Infrastructure.RecordParams tag = DataManager.Infrastructure.RecordParams.OBPerimeter;
                        if (this.RefItem.Parent != null) {
                            // The parent's name selects the tag. Example: a name ending in "AC"
                            // gives ABCircum, and any other name, or no parent, gives OBPerimeter.
                            tag = this.RefItem.Parent.Name.EndsWith("AC") ? DataManager.Infrastructure.RecordParams.ABCircum : DataManager.Infrastructure.RecordParams.OBPerimeter;
                        }
                        // The search region passed to the function is the rectangle's two stored
                        // corners in the host area.
                        AutoMeasurePlacement placement = new AutoMeasurePlacement(rect.HostArea, tag, new[] { rect.TopLeft, rect.BottomRight });
                        var result = func.Calculate(placement);
                        // A missing result, values or geometries list publishes NaN and returns
                        // before the child list is touched, so earlier children stay.
                        if (result == null || result.Values == null || result.Geometries == null) {
                            this.RefItem.Feature.UpdateValue(this.PrimaryOutput, this.RoundValue(val), Unit.mm, true);
                            return;
                        }
                        List<GeometryFeature> childs = new List<GeometryFeature>();
                        // Each ellipse with exactly four points becomes an EllipseFeature worth
                        // its circumference. Each trace becomes a TraceLineFeature worth its
                        // polyline length. When several geometries come back, the last one sets
                        // the value.
                        foreach(var geo in result.Geometries) {
                            switch (geo.GeometryType) {
                                case AutoMeasureGeometryType.Ellipse:
                                    Point[] pts = geo.Points;
                                    if(pts.Length == 4) {
                                        var ellipse = new EllipseFeature(pts[0], pts[1], pts[2], pts[3], rect.Creator, rect.XUnit, rect.YUnit);
                                        childs.Add(ellipse);
                                        val = (float)ellipse.Circumference;
                                    }
                                    break;
                                case AutoMeasureGeometryType.Trace:
                                    Point[] pts2 = geo.Points;
                                    var trace = new TraceLineFeature(pts2, rect.Creator, rect.XUnit, rect.YUnit);
                                    childs.Add(trace);
                                    val = Perimeter(pts2);
                                    break;
                            }
                        }
                        // Replaces the previous children, detaching them first. An empty list
                        // leaves the rectangle with no children.
                        rect.UpdateChildFeatures(childs);
                    }
                }
                this.RefItem.Feature.UpdateValue(this.PrimaryOutput, this.RoundValue(val), Unit.mm, true);
            }
        }

        internal sealed class AutoDistanceCal : Calculator<Rect>
        {
            protected internal override string[] SupportedOutputKeys { get { return new string[] { "Distance" }; } }

            public AutoDistanceCal(Rect item) : base(item) {
            }

            public AutoDistanceCal() {
            }

            protected override void OnCalculate() {
                if (this.RefItem == null || this.RefItem.GeoFeature == null) {
                    return;
                }
                float val = float.NaN;
                // OBDistance is the tag unless the parent's name matches one of the cases below.
                DataManager.Infrastructure.RecordParams tag = DataManager.Infrastructure.RecordParams.OBDistance;
                RectFeature rect = this.RefItem.GeoFeature;
                if (rect.IsCompleted && rect.HostArea != null && rect.HostArea.OriginalVisual != null) {
                    var func = rect.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoOBFunction") as AutoOBFunction;
                    // The function is called only when the parent has a non-empty name. Otherwise
                    // NaN is published.
                    if (func != null && this.RefItem.Parent != null && !string.IsNullOrEmpty(this.RefItem.Parent.Name)) {
                        switch (this.RefItem.Parent.Name) {
                            case "FL":
                                tag = DataManager.Infrastructure.RecordParams.FLLength;
                                break;
                            case "BPD":
                                tag = DataManager.Infrastructure.RecordParams.BPD;
                                break;
                            case "OFD":
                                tag = DataManager.Infrastructure.RecordParams.OFD;
                                break;
                        }
                        AutoMeasurePlacement placement = new AutoMeasurePlacement(rect.HostArea, tag, new[] { rect.TopLeft, rect.BottomRight });
                        var result = func.Calculate(placement);
                        if (result == null || result.Values == null || result.Geometries == null) {
                            this.RefItem.Feature.UpdateValue(this.PrimaryOutput, this.RoundValue(val), Unit.mm, true);
                            return;
                        }
                        List<GeometryFeature> childs = new List<GeometryFeature>();
                        foreach(var geo in result.Geometries) {
                            switch (geo.GeometryType) {
                                case AutoMeasureGeometryType.Ellipse:
                                    Point[] pts = geo.Points;
                                    if(pts != null && pts.Length == 4) {
                                        var ellipse = new EllipseFeature(pts[0], pts[1], pts[2], pts[3], rect.Creator, rect.XUnit, rect.YUnit);
                                        childs.Add(ellipse);
                                    }
                                    // For ellipses the value is the first number in the result,
                                    // not a number derived from the geometry. It is taken even
                                    // when the ellipse lacks four points and adds no child.
                                    if(result.Values.Count > 0) val = result.Values[0].Value;
                                    break;
                                case AutoMeasureGeometryType.Trace:
                                    Point[] pts2 = geo.Points;
                                    // Five-point traces are converted in place through the host
                                    // viewport before the feature is built and measured. Traces of
                                    // any other length are used as returned.
                                    if (pts2.Length == 5) {
                                        for(int i = 0; i < pts2.Length; i++) {
                                            pts2[i] = rect.HostArea.ViewPort.Convert(pts2[i]);
                                        }
                                    }
                                    var trace = new TraceLineFeature(pts2, rect.Creator, rect.XUnit, rect.YUnit);
                                    childs.Add(trace);
                                    val = Perimeter(pts2);
                                    break;
                            }
                        }
                        rect.UpdateChildFeatures(childs);
                    }
                }
                this.RefItem.Feature.UpdateValue(this.PrimaryOutput, this.RoundValue(val), Unit.mm, true);
            }
        }

        /// <summary>
        /// Sums the segment lengths of an open polyline and does not join the last point back to
        /// the first. Fewer than two points give 0. Example: (0,0),(3,4),(3,10) gives 5 + 6 = 11.
        /// </summary>
        private static float Perimeter(IList<Point> points) {
            if(points.Count < 2) {
                return 0;
            }
            double val = 0;
            for(int i = 1; i < points.Count; i++) {
                val += (points[i] - points[i - 1]).Length;
            }
            return (float)val;
        }
    }
}
