using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// This is a class which has characteristics of an ellipse. It has some abundant methods
    /// to get some information such as Area, X and Y axis length, Perimeter and etc.
    /// </summary>
    public class EllipseFeature : GeometryFeature
    {
        /// <summary>
        /// Gets a type name
        /// </summary>
        protected override string TypeName
        {
            get { return _typeName; }
        }

        /// <summary>
        /// Gets the length of xAxis
        /// </summary>
        public double XAxisLength
        {
            get
            {
                // Points 0 and 1 are the ends of the x axis; points 2 and 3 are the ends of the y
                // axis.
                return (this.InnerPoints != null && this.InnerPoints.Count >= 2)
                           ? (this.InnerPoints[1] - this.InnerPoints[0]).Length
                           : 0;
            }
        }

        /// <summary>
        /// Gets the  length of YAxis
        /// </summary>
        public double YAxisLength
        {
            get
            {
                return (this.InnerPoints != null && this.InnerPoints.Count >= 4)
                           ? (this.InnerPoints[3] - this.InnerPoints[2]).Length
                           : 0;
            }
        }
        
        /// <summary>
        /// Gets the area of the ellipse
        /// </summary>
        public double Area
        {
            get
            {
                return (this.InnerPoints != null && this.InnerPoints.Count >= 2)
                           ? Math.PI * this.RadiusX * this.RadiusY
                           : 0;
            }
        }

        /// <summary>
        /// Gets the center point of the ellipse
        /// </summary>
        public Point Centroid
        {
            get
            {
                // This needs at least two points; on an empty list the indexer throws.
                return new Point()
                        {
                            X = (this.InnerPoints[0].X + this.InnerPoints[1].X) * 0.5, 
                            Y = (this.InnerPoints[0].Y + this.InnerPoints[1].Y) * 0.5 
                        };
            }
        }
        
        /// <summary>
        /// Gets the circumference of the ellipse
        /// </summary>
        public double Circumference
        {
            get
            {
                double longRadius = this.RadiusX;
                double shortRadius = this.RadiusY;
                if (this.RadiusX < this.RadiusY)
                {
                    longRadius = this.RadiusY;
                    shortRadius = this.RadiusX;
                }

                // This is an approximation with 2π times the short radius plus 4 times the radius
                // difference. For radii 3 and 5 it gives 18.85 + 8 = 26.85; for a circle it is
                // exactly 2πr.
                return 2 * Math.PI * shortRadius + 4 * (longRadius - shortRadius);
            }
        }

        /// <summary>
        /// Gets the radius of x Axis
        /// </summary>
        public double RadiusX
        {
            get
            {
                // Unlike XAxisLength there is no null check here, so InnerPoints has to exist.
                if (this.InnerPoints.Count < 2)
                {
                    return 0;
                }

                return (this.InnerPoints[1] - this.InnerPoints[0]).Length / 2;
            }
        }

        /// <summary>
        /// Gets the radius of y Axis
        /// </summary>
        public double RadiusY
        {
            get
            {
                // With fewer than four points the shape is treated as a circle, using RadiusX.
                return this.InnerPoints.Count == 4 ? (this.InnerPoints[2] - this.Centroid).Length : this.RadiusX;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected EllipseFeature()
        {
        }

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="startPoint">
        /// The start point for generate same 4 points on ellipse.
        /// </param>
        /// <param name="refItem">
        /// Reference the items.
        /// </param>
        /// <param name="xUnit">
        /// The unit on xAxis.
        /// </param>
        /// <param name="yUnit">
        /// The unit on yAxis.
        /// </param>
        public EllipseFeature(Point startPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            // Initialize points
            this.InnerPoints.Add(startPoint);
            // All four points start on one spot, so every length and the area read 0 until the
            // points are moved.
            this.InnerPoints.Add(startPoint);
            this.InnerPoints.Add(startPoint);
            this.InnerPoints.Add(startPoint);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p1">
        /// Point one.
        /// </param>
        /// <param name="p2">
        /// Point two.
        /// </param>
        /// <param name="p3">
        /// Point three.
        /// </param>
        /// <param name="p4">
        /// Point four.
        /// </param>
        /// <param name="refItem">
        /// Reference the items.
        /// </param>
        /// <param name="xUnit">
        /// The unit on xAxis.
        /// </param>
        /// <param name="yUnit">
        /// The unit on yAxis.
        /// </param>
        public EllipseFeature(Point p1, Point p2, Point p3, Point p4, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            this.InnerPoints.Add(p1);
            this.InnerPoints.Add(p2);
            this.InnerPoints.Add(p3);
            this.InnerPoints.Add(p4);
            this.ActivePointIndex = -1;
        }

        #region Methods

        /// <summary>
        /// Adjust geometry poinsts according to area and user's adjust points
        /// </summary>
        /// <param name="area">
        /// Scan area.
        /// </param>
        /// <param name="adjustPoint">
        /// The adjust point.
        /// </param>
        /// <param name="keepYAxisLength">
        /// Keep y Axis's length unchanged. If it is true, keep length, donot change center point.
        /// </param>
        internal void AdjustPoints(System.Windows.Rect area, Point adjustPoint, bool keepYAxisLength)
        {
            // Nothing moves unless all four points exist, for example after ClearPoints.
            if (InnerPoints.Count != 4)
            {
                return;
            }

            Point yAxisStart = this.Points[2];
            Point yAxisEnd = this.Points[3];

            if (0 == this.ActivePointIndex || 1 == this.ActivePointIndex)
            {
                // Dragging an x end makes the opposite end the fixed anchor: 1 - index maps 0 to 1
                // and 1 to 0.
                CalculateYAxisPoints(ref yAxisStart, ref yAxisEnd, this.Points[1 - this.ActivePointIndex], adjustPoint, adjustPoint, keepYAxisLength);
                System.Windows.Rect bound = GetBound(this.Points[1 - this.ActivePointIndex], adjustPoint, yAxisStart);
                // The move is taken only when the rotated ellipse's bounding box stays within the
                // area; otherwise the points stay as they were.
                if (area.Contains(bound))
                {
                    this.InnerPoints[this.ActivePointIndex] = adjustPoint;
                    this.InnerPoints[2] = yAxisStart;
                    this.InnerPoints[3] = yAxisEnd;
                }
            }
            else
            {
                // just adjust y Axis's points.
                CalculateYAxisPoints(ref yAxisStart, ref yAxisEnd, this.InnerPoints[0], this.InnerPoints[1], adjustPoint, false);
                var bound = GetBound(this.InnerPoints[0], this.InnerPoints[1], yAxisStart);
                if (area.Contains(bound))
                {
                    this.InnerPoints[2] = yAxisStart;
                    this.InnerPoints[3] = yAxisEnd;
                }
            }
        }

        /// <summary>
        /// Adjust geometry poinsts according to area and user's adjust points
        /// </summary>
        /// <param name="area">
        /// Scan area.
        /// </param>
        /// <param name="adjustPoint">
        /// The adjust point.
        /// </param>
        /// <param name="keepYAxisLength">
        /// Keep y Axis's length unchanged. If it is true, keep length, donot change center point.
        /// </param>
        /// <returns>
        /// True indicates success, false fail.
        /// </returns>
        internal bool AdjustPoints(Geometry area, Point adjustPoint, bool keepYAxisLength)
        {
            // This overload tests against any geometry and reports whether the move was applied.
            if (InnerPoints.Count != 4 || null == area)
            {
                return false;
            }

            Point yAxisStart = this.Points[2];
            Point yAxisEnd = this.Points[3];

            if (0 == this.ActivePointIndex || 1 == this.ActivePointIndex)
            {
                CalculateYAxisPoints(ref yAxisStart, ref yAxisEnd, this.Points[1 - this.ActivePointIndex], adjustPoint, adjustPoint, keepYAxisLength);
                System.Windows.Rect bound = GetBound(this.Points[1 - this.ActivePointIndex], adjustPoint, yAxisStart);
                var rect = new RectangleGeometry(bound);
                if (area.FillContains(rect))
                {
                    this.InnerPoints[this.ActivePointIndex] = adjustPoint;
                    this.InnerPoints[2] = yAxisStart;
                    this.InnerPoints[3] = yAxisEnd;
                    return true;
                }
            }
            else
            {
                // just adjust y Axis's points.
                CalculateYAxisPoints(ref yAxisStart, ref yAxisEnd, this.InnerPoints[0], this.InnerPoints[1], adjustPoint, false);
                var bound = GetBound(this.InnerPoints[0], this.InnerPoints[1], yAxisStart);
                var rect = new RectangleGeometry(bound);
                if (area.FillContains(rect))
                {
                    this.InnerPoints[2] = yAxisStart;
                    this.InnerPoints[3] = yAxisEnd;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Set the four points of ellipse
        /// </summary>
        /// <param name="points">
        /// The points to be set.
        /// </param>
        public void SetPoints(List<Point> points)
        {
            // Any list that does not hold exactly four points is ignored, so the feature never
            // becomes partly filled.
            if (points == null || points.Count != 4)
            {
                return;
            }

            if (this.InnerPoints.Count == 4)
            {
                this.InnerPoints[0] = points[0];
                this.InnerPoints[1] = points[1];
                this.InnerPoints[2] = points[2];
                this.InnerPoints[3] = points[3];
            }
            else
            {
                // This branch is taken after ClearPoints, when the list is empty; a list holding 1
                // to 3 points would grow past four.
                this.InnerPoints.AddRange(points);
            }
        }

        /// <summary>
        /// Edit the ellipse feature according the param.
        /// </summary>
        /// <param name="point">
        /// The point to edit
        /// </param>
        public void Edit(Point point)
        {
            if (InnerPoints.Count == 4)
            {
                InnerPoints[0] = point;
                InnerPoints[1] = point;
                InnerPoints[2] = point;
                InnerPoints[3] = point;
            }
        }

        /// <summary>
        /// Calculate y Axis's points according to x Axis and adjust point.
        /// </summary>
        /// <param name="yAxisStart">
        /// The yAxis start.
        /// </param>
        /// <param name="yAxisEnd">
        /// The yAxis end.
        /// </param>
        /// <param name="xAxisStart">
        /// The xAxis start .
        /// </param>
        /// <param name="xAxisEnd">
        /// The xAxis end.
        /// </param>
        /// <param name="adjustYAxisPoint">
        /// The adjust y Axis point .
        /// </param>
        /// <param name="keepYAxisLength">
        /// Keep yAxis's length unchanged. If it is true, keep length, donot change center point.
        /// </param>
        private static void CalculateYAxisPoints(ref Point yAxisStart, ref Point yAxisEnd, Point xAxisStart, Point xAxisEnd,
                                    Point adjustYAxisPoint, bool keepYAxisLength)
        {
            var matrix = new Matrix();
            var xAxis = new Vector(1, 0);
            // The angle is measured from the x axis vector to the horizontal, so rotating by it
            // lays the ellipse flat around its center.
            var angle = CalculateAngel(xAxisEnd, xAxisStart, xAxis);
            var centerPoint = new Point
            {
                X = (xAxisStart.X + xAxisEnd.X) * 0.5,
                Y = (xAxisStart.Y + xAxisEnd.Y) * 0.5
            };
            matrix.RotateAt(angle, centerPoint.X, centerPoint.Y);
            Matrix invertMatrix = matrix;
            // The y ends are built in the flat frame, then the inverse rotation turns them back
            // into image space.
            invertMatrix.Invert();
            double distance;
            // Equal points means an x end is being dragged, so the half length comes either from
            // the old y axis or from the x axis, the latter giving a circle.
            if (adjustYAxisPoint == xAxisEnd)
            {
                if (keepYAxisLength)
                {
                    distance = (yAxisStart - yAxisEnd).Length / 2;
                }
                else
                {
                    distance = (xAxisEnd - xAxisStart).Length / 2;
                }
            }
            else
            {
                distance = Distance(xAxisStart, xAxisEnd, adjustYAxisPoint);
            }

            var yAxisStartPoint = new Point(centerPoint.X, centerPoint.Y + distance);
            var yAxisEndPoint = new Point(centerPoint.X, centerPoint.Y - distance);
            yAxisStart = invertMatrix.Transform(yAxisStartPoint);
            yAxisEnd = invertMatrix.Transform(yAxisEndPoint);
        }

        /// <summary>
        /// Calculate angle between two points and the axis vector.
        /// </summary>
        /// <param name="pt1">
        /// The pt1.
        /// </param>
        /// <param name="pt2">
        /// The pt2.
        /// </param>
        /// <param name="axis">
        /// The axis of vector.
        /// </param>
        /// <returns>
        /// The angle value.
        /// </returns>
        private static double CalculateAngel(Point pt1, Point pt2, Vector axis)
        {
            var vectorA = pt2 - pt1;
            var angle = Vector.AngleBetween(vectorA, axis);
            return angle;
        }

        private static double Distance(Point pt1, Point pt2, Point pt)
        {
            double distance = 0;
            // A vertical line has no slope, so the horizontal offset is used directly.
            if (pt1.X == pt2.X)
            {
                distance = Math.Abs(pt.X - pt1.X);
                return distance;
            }

            double a = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            double b = (pt2.X * pt1.Y - pt1.X * pt2.Y) / (pt2.X - pt1.X);

            // This is the distance from a point to the line y = a·x + b. For a through (0,0) and
            // (4,0), the point (2,3) gives 3.
            distance = Math.Abs(a * pt.X - pt.Y + b) / Math.Sqrt(a * a + 1);
            return distance;
        }

        /// <summary>
        /// Get the bound of scan area.
        /// </summary>
        /// <param name="xAxisStart">
        /// The xAxis start.
        /// </param>
        /// <param name="xAxisEnd">
        /// The xAxis end.
        /// </param>
        /// <param name="yAxisStart">
        /// The yAxis start.
        /// </param>
        /// <returns>
        /// An area.
        /// </returns>
        private static System.Windows.Rect GetBound(Point xAxisStart, Point xAxisEnd, Point yAxisStart)
        {
            var yAxis = new Vector(0, 1);
            var centerPoint = new Point
            {
                X = (xAxisStart.X + xAxisEnd.X) * 0.5,
                Y = (xAxisStart.Y + xAxisEnd.Y) * 0.5
            };
            var geometry = new EllipseGeometry
            {
                Center = centerPoint
            };
            var vectorA = xAxisEnd - xAxisStart;
            geometry.RadiusX = vectorA.Length / 2;
            geometry.RadiusY = (yAxisStart - centerPoint).Length;

            // Calculate the angle
            var angle = Vector.AngleBetween(vectorA, yAxis);
            // AngleBetween measures from the axis vector to vertical, so 90 minus it is the tilt
            // from horizontal; the bounds then cover the rotated ellipse.
            geometry.Transform = new RotateTransform(90 - angle, geometry.Center.X, geometry.Center.Y);
            return geometry.Bounds;
        }

        /// <summary>
        /// Clear all points which restored in the inner points.
        /// </summary>
        public void ClearPoints()
        {
            this.InnerPoints.Clear();
            this.ActivePointIndex = -1;
        }

        /// <summary>
        /// XML formatted serialization function
        /// </summary>
        /// <param name="obj">
        /// A object.
        /// </param>
        /// <param name="xmlDocument">
        /// The xml document.
        /// </param>
        /// <returns>
        /// XmlElement.
        /// </returns>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var type = obj as EllipseFeature;
            if (null != type)
            {
                return type.Serialize(xmlDocument);
            }

            return null;
        }

        /// <summary>
        /// The create C# object from XML serialization data
        /// </summary>
        /// <param name="context">
        /// An object
        /// </param>
        /// <param name="xmlElement">
        /// An XML element.
        /// </param>
        /// <returns>
        /// A serializable data
        /// </returns>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // The parameterless constructor leaves the points empty; Initailize fills them
                // from the XML.
                var helper = new EllipseFeature();
                helper.Initailize(xmlElement, null);
                return helper;
            }

            return null;
        }
        #endregion

        #region Member Variables

        private static readonly string _typeName = "Measure.EllipseFeature";

        #endregion
    }
}
