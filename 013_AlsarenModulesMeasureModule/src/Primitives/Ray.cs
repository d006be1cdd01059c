// Written for the build: declared nowhere in the sources. A ray is a start point and an angle; the hip
// items (HipOneRay, HipTwoRay) and the depth to a base line build on it, the measure service turns it
// (Rotate) and restarts it when its area is gone; its view model (016 RayViewModel) shows Angle.
using System;
using System.Globalization;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// A GeoItem whose feature is a RayFeature, holding one start point and an integer angle.
    /// </summary>
    public class Ray : GeoItem<RayFeature>
    {
        /// <summary>
        /// Key of the meta argument that InitialAngle parses.
        /// </summary>
        internal static readonly string InitializeAngleKey = "InitializeAngle";

        internal Ray(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        /// <summary>
        /// The angle a new ray starts at, from the item's meta (0 when it names none).
        /// </summary>
        private int InitialAngle
        {
            // The meta text is parsed with the invariant culture and then rounded with
            // Math.Round's default to-even rule: "45.6" becomes 46 and "30.5" becomes 30. A
            // missing or unparsable value gives 0.
            get
            {
                double angle;
                string value;
                return Meta.TryGetArgValue(InitializeAngleKey, out value)
                       && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out angle)
                    ? (int)Math.Round(angle)
                    : 0;
            }
        }

        /// <summary>
        /// A restored feature puts the ray straight into Finished, and a null one leaves it Waiting
        /// for a press. The method always returns true.
        /// </summary>
        protected override bool OnInitialize(RayFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            return true;
        }

        /// <summary>
        /// The new feature sits at (0,0) with the meta's initial angle and no units. Each given
        /// value is then copied in by key, overwriting any value already under that key.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var feature = new RayFeature(new Point(), InitialAngle, this, Unit.None, Unit.None);
            foreach (var value in values)
            {
                feature.Values[value.Key] = value.Value;
            }

            return feature;
        }

        /// <summary>
        /// The ray's start follows the cursor until a press places it.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args == null) return false;
            switch (args.Action)
            {
                case PointAction.MouseDown:
                    // Pressing on a finished ray starts it again, keeping the old feature only
                    // when AllowRepeatedlyMeasure is set. With a null feature, UpdatePoint builds
                    // a fresh one at the press point.
                    if (State == ItemStates.Finished)
                    {
                        Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                    }
                    UpdatePoint(args);
                    // After the press no point is active, although UpdatePoint had just set index
                    // 0.
                    GeoFeature.ActivePointIndex = -1;
                    State = ItemStates.Finished;
                    return true;
                case PointAction.MouseMove:
                    // Moves are taken only while Waiting or Running. Once Finished or Idle, a move
                    // returns false and the placed ray stays where it is.
                    if (State == ItemStates.Waiting || State == ItemStates.Running)
                    {
                        UpdatePoint(args);
                        State = ItemStates.Running;
                        return true;
                    }
                    break;
            }

            return false;
        }

        private void UpdatePoint(PointInfo args)
        {
            // A new feature is built when there is none or when the units differ from this area's,
            // for example when the cursor crosses into an area with other axes. That resets the
            // angle to InitialAngle; otherwise only the point moves and the angle is kept.
            if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
            {
                GeoFeature = new RayFeature(args.LogicPoint, InitialAngle, this, args.XUnit, args.YUnit);
            }
            else
            {
                GeoFeature.Point = args.LogicPoint;
            }
            GeoFeature.ActivePointIndex = 0;
            // The host area is refreshed on every update so the feature follows the area under the
            // cursor.
            GeoFeature.HostArea = args.VisualArea;
        }

        /// <summary>
        /// Turns the ray by delta degrees and measures it again.
        /// </summary>
        internal void Rotate(int delta)
        {
            // Does nothing without a feature or with a delta of 0. The angle is not wrapped, so
            // 350 + 20 is kept as 370. The ray's own calculator runs before the parent's, so the
            // parent reads the updated angle.
            if (GeoFeature != null && delta != 0)
            {
                GeoFeature.Angle += delta;
                Calculator.Calculate();
                if (Parent != null && Parent.Calculator != null)
                {
                    Parent.Calculator.Calculate();
                }
            }
        }

        protected override void OnUnExecuteOneStep()
        {
            // Undoing detaches the geometry and drops the feature. The ray goes back to Waiting if
            // it is still the root's selected item, otherwise to Idle.
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
            }
        }

        internal static Ray Create(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects a null meta or any base type other than Ray.
            if (meta == null || meta.BaseType != MeasureTypes.Ray)
            {
                throw new ArgumentException();
            }

            var ray = new Ray(meta, parent);
            ray.Calculator = new RayCal(ray);
            return ray;
        }

        internal class RayCal : Calculator<Ray>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Angle" }; }
            }

            public RayCal(Ray item) : base(item)
            {
            }

            public RayCal()
            {
            }

            /// <summary>
            /// With no feature nothing is written. The angle is reported in degrees.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(RefItem.GeoFeature.Angle), Unit.degree);
                }
            }
        }
    }

    /// <summary>
    /// A start point (index 0) and an angle in degrees; a reversed ray points the other way.
    /// </summary>
    public class RayFeature : GeometryFeature
    {
        /// <summary>
        /// The type name written for this feature's serialized element.
        /// </summary>
        private static readonly string _typeName = "Measure.RayFeature";
        private int _angle;

        public event EventHandler AngleChanged;

        public RayFeature(Point point, int angle, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            // The single start point goes in at index 0, where the Point property reads and writes
            // it. The protected constructor leaves the points for base.Initailize to fill from
            // XML.
            InnerPoints.Add(point);
            _angle = angle;
        }

        protected RayFeature()
        {
        }

        protected override string TypeName
        {
            get { return _typeName; }
        }

        public Point Point
        {
            get { return InnerPoints[0]; }
            set
            {
                // Writes only on a real change of the point.
                if (InnerPoints[0] != value)
                {
                    InnerPoints[0] = value;
                }
            }
        }

        public int Angle
        {
            get { return _angle; }
            set
            {
                // AngleChanged fires only on a real change. The handler is copied to a local
                // before the null check and the call.
                if (_angle != value)
                {
                    _angle = value;
                    var handler = AngleChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only stored here and written to and read from XML; nothing in this class reads it.
        /// </summary>
        public bool IsReverse { get; set; }

        /// <summary>
        /// Appends the Angle and IsReverse attributes to the base element, and skips them if the
        /// base returns null.
        /// </summary>
        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            if (element != null)
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Angle", Angle));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsReverse", IsReverse));
            }
            return element;
        }

        /// <summary>
        /// Sets _angle directly, so loading raises no AngleChanged. Missing attributes default to 0
        /// and false.
        /// </summary>
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            _angle = SerializeHelper.ParseAttributeValue(xmlElement, "Angle", 0);
            IsReverse = SerializeHelper.ParseAttributeValue(xmlElement, "IsReverse", false);
        }

        /// <summary>
        /// Gives null for null or for any object that is not a RayFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as RayFeature;
            return feature != null ? feature.Serialize(xmlDocument) : null;
        }

        /// <summary>
        /// Gives null for a null element; otherwise builds an empty feature and fills it from the
        /// XML.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement == null) return null;
            var feature = new RayFeature();
            feature.Initailize(xmlElement, context);
            return feature;
        }
    }
}
