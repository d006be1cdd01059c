/*
 * Draws a ring-shaped rotation guide with a draggable touch circle over a volume display area, and
 * turns touch movement around the ring into a signed angle. A change to AreaBottomRight or
 * TouchTrackPosition runs UpdateGeometry. It builds the ring once, then places or moves the touch
 * circle on a track between the ring's two edges, and redraws. The ring center is kept in a field
 * that the touch-circle placement, projection and direction code all read, so the ring must be
 * built before the touch circle. Each move measures the angle from the first touch position
 * received to the current one and writes it to the FlipGuideAnnulusViewModel found in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.FourD.View.Adorners
{
    public class FlipGuideAnnulusView:FrameworkElement
    {
        /// <summary>
        /// Center of the touch circle. It starts on the track at the ring's right-hand side and
        /// then follows the projected touch position.
        /// </summary>
        private Point _touchCircleCenterPoint;
        /// <summary>
        /// Ring center in area coordinates, set when the guide is built. It stays (0,0) until then,
        /// and touch placement, projection and direction all measure from it.
        /// </summary>
        private Point _guideCircleCenterPoint; 
        public static readonly DependencyProperty AreaBottomRightProperty
          = DependencyProperty.Register(
              "AreaBottomRight",
              typeof(Point?),
              typeof(FlipGuideAnnulusView),
              new FrameworkPropertyMetadata((Point?)null, OnAreaBottomRightChanged));


        /// <summary>
        /// The default (-1,-1) is only the starting value. Every change first records the first
        /// touch position and then refreshes the geometry.
        /// </summary>
        public static readonly DependencyProperty TouchTrackPositionProperty =
            DependencyProperty.Register("TouchTrackPosition",
            typeof(Point),
            typeof(FlipGuideAnnulusView),
            new FrameworkPropertyMetadata(new Point(-1,-1), OnTouchFollowCirclePositionChanged));

        /// <summary>
        /// Registered without a change callback, so setting it does not redraw the view.
        /// </summary>
        public static readonly DependencyProperty IsRotateAxisStartProperty =
            DependencyProperty.Register("IsRotateAxisStart",
            typeof(bool),
            typeof(FlipGuideAnnulusView),
            new FrameworkPropertyMetadata(false));
        
        public readonly double TouchCircleRadius = 20;
        private  double _angleDelta=0;
        private double _angle = 0;
        private Point _lastTouchTrackPoint;
        /// <summary>
        /// Ring radii. With an even-odd fill, the 100 and 105 circles leave a 5-pixel band painted,
        /// and the touch circle's center rides on the 103 track inside that band.
        /// </summary>
        private const double InnerCirclRadius = 100;
        private const double TrackCircleRadius = 103;
        private const double OuterCirclRadius = 105;
        public bool IsRotateAxisStart
        {
            get
            {
                return (bool)GetValue(IsRotateAxisStartProperty);
            }
            set
            {
                SetValue(IsRotateAxisStartProperty,value);
            }
        }
        private Point _lastTouchPoint;
        /// <summary>
        /// First touch position received. Being private and never cleared in this class, it stays
        /// the reference for every angle for the life of the view.
        /// </summary>
        private Point?  _firstTouchPoint;

        public Point? AreaBottomRight
        {
            get { return (Point?)GetValue(AreaBottomRightProperty); }
            set { SetValue(AreaBottomRightProperty, value); }
        }
        public Point TouchTrackPosition
        {
            get { return (Point)GetValue(TouchTrackPositionProperty); }
            set { SetValue(TouchTrackPositionProperty, value); }
        }



        /// <summary>
        /// Plain properties, not dependency properties, so assigning them does not by itself cause
        /// a redraw.
        /// </summary>
        public PathGeometry GuideGeometry { get; set; }

        public Geometry TouchCircleGeometry { get; set; }

        protected static void OnGuideGeometryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as FlipGuideAnnulusView;
            if (element != null)
            {
                element.UpdateGeometry();
            }
        }
        /// <summary>
        /// Unsigned angle in degrees between the vectors from cen to first and from cen to second,
        /// taken as acos of their normalized dot product, so it lies in 0..180. Example: cen (0,0),
        /// first (1,0), second (0,1) gives a dot product of 0 and 90 degrees. A point equal to cen
        /// makes a length zero and the result NaN.
        /// </summary>
        double Angle(Point cen, Point first, Point second)
        {
            double x1, y1, x2, y2;
             x1 = (first.X - cen.X);
            y1 = (first.Y - cen.Y);
             x2 = (second.X - cen.X);
            y2 = (second.Y - cen.Y);
           
           double  dian = x1 * x2 + y1 * y2;
             double  len1 =Math.Sqrt(x1 * x1 + y1 * y1);
             double  len2 =Math.Sqrt(x2 * x2 + y2 * y2);
             double  cj = dian / (len1 * len2);
            double  angle = Math.Acos(cj) * 180 / Math.PI;
            return angle;
        }
        protected static void OnTouchCirCleGeometryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as FlipGuideAnnulusView;
            if (element != null)
            {
                element.UpdateGeometry();
            }
        }
        protected static void OnAreaBottomRightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as FlipGuideAnnulusView;
            if (element != null)
            {
                element.UpdateGeometry();
            }
        }
        protected static void OnTouchFollowCirclePositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as FlipGuideAnnulusView;
            if (element != null)
            {
                // Records the first touch position before the update, so the first move already
                // has a reference point for the angle.
                element.SetTouchFirstPoint();
                element.UpdateGeometry();
            }
        }
        private void GenerateGuideGeometry()
        {
            // Runs only while GuideGeometry is still null and AreaBottomRight is set.
            // GuideGeometry is assigned before the area check, so once assigned it is kept even if
            // that check fails and it stays empty.
            if (GuideGeometry == null && AreaBottomRight != null)
            {
                GuideGeometry = new PathGeometry();


                var area = this.GetParentObject<VisualAreaControlBase>();
                if (area != null
                    && ScanImageControlBase.GetDisplayTarget(area) == Alsaren.Infrastructure.Enums.DisplayTarget.VolumeArea)
                {
                    var matrix = area.ConvertMatrix;

                    var bottomRight = matrix.Transform(AreaBottomRight.Value);
                    // The ring center is half the transformed bottom-right corner, which is the
                    // middle of an area starting at (0,0). A corner of (800,600) gives center
                    // (400,300).
                    var Center = new Point(bottomRight.X / 2, bottomRight.Y /2);
                    _guideCircleCenterPoint = Center;
                    var outterCircle = new EllipseGeometry(Center, InnerCirclRadius, InnerCirclRadius);
                    var outterCircle1 = new EllipseGeometry(Center, OuterCirclRadius, OuterCirclRadius);

                    // Even-odd fill paints only the band between the two circles, which produces
                    // the annulus.
                    GuideGeometry.FillRule = FillRule.EvenOdd;
                    GuideGeometry.AddGeometry(outterCircle);
                    GuideGeometry.AddGeometry(outterCircle1);
                }


            }
        }
        private void SetTouchFirstPoint()
        {
            // Keeps only the first value; later positions never overwrite it.
            if (_firstTouchPoint == null)
            {
                    _firstTouchPoint = TouchTrackPosition;
            }
        }
       
        private void GenerateTouckCircleGeometry()
        {
            // The first call only places the touch circle at the ring's right-hand side. Every
            // later call moves it to the touch position projected onto the track and reports the
            // rotation.
            if (TouchCircleGeometry == null)
            {
                // Example: ring center (400,300) puts the touch circle's center at (503,300).
                _touchCircleCenterPoint = new Point(_guideCircleCenterPoint.X + TrackCircleRadius, _guideCircleCenterPoint.Y);
                TouchCircleGeometry = new EllipseGeometry(_touchCircleCenterPoint, TouchCircleRadius, TouchCircleRadius);
            }
            else if (TouchCircleGeometry != null)
            {
               var point= GetPointOnVisualArea(TouchTrackPosition);
               
                // When the projection yields nothing, the update is skipped and the circle and
                // angle keep their last values.
                if(!point.HasValue) return;
             
                if(_firstTouchPoint==null)return;

                // Angle and direction are both measured from the first touch point, not the
                // previous one, so the reported value is the total rotation so far.
                var angle = Angle(_guideCircleCenterPoint, _firstTouchPoint.Value, TouchTrackPosition);
                int direction = GetRotateDirection(_firstTouchPoint.Value, TouchTrackPosition);
                _touchCircleCenterPoint = point.Value;
                _lastTouchPoint = TouchTrackPosition;
                // The unsigned angle is floored to whole degrees before the sign is applied. For
                // 37.8 degrees, clockwise gives 37 and counterclockwise gives -37.
                SetBackAngle(Math.Floor(angle) * direction);
                TouchCircleGeometry = new EllipseGeometry(_touchCircleCenterPoint, TouchCircleRadius, TouchCircleRadius);
            }
        }
        /// <summary>
        /// 获取旋转方向
        /// </summary>
        private int GetRotateDirection(Point first, Point second)
        {
            // The sign of the 2D cross product of the two center-relative vectors picks the
            // direction: positive gives 1, zero or negative gives -1. With y pointing down, moving
            // from (1,0) to (0,1) gives 1, which is a clockwise turn on screen.
            var direction = 0;
            var firstPoint = new Point(first.X - _guideCircleCenterPoint.X,first.Y - _guideCircleCenterPoint.Y);
            var secondPoint = new Point(second.X - _guideCircleCenterPoint.X,second.Y - _guideCircleCenterPoint.Y);

            var result = firstPoint.X*secondPoint.Y - secondPoint.X*firstPoint.Y;
            direction = result > 0 ? 1 : -1;

            return direction;
        }
        /// <summary>
        /// 设置角度
        /// </summary>
        private void SetBackAngle(double angle)
        {
            // The angle is forwarded to the view model found in DataContext. With any other
            // DataContext it is dropped.
            var viewModel = DataContext as FlipGuideAnnulusViewModel ;
            if (viewModel != null)
            {
                viewModel.AngleDelta = angle;
            }
        }
        private bool IsCirclePoint(Point point)
        {
            var guideCirclePoint =_guideCircleCenterPoint;
            if (Math.Pow(point.X - guideCirclePoint.X, 2) + Math.Pow(point.Y - guideCirclePoint.Y, 2) ==
                Math.Pow(TouchCircleRadius, 2))
            {
                return true;
            }
            return false;

        }
      

        /// <summary>
        /// Projects a touch point onto the track circle of radius 103 along the line from the ring
        /// center.
        /// </summary>
        private Point? GetPointOnVisualArea(Point touchPoint)
        {
            double x0 = _guideCircleCenterPoint.X;
            //圆心x坐标
            double y0 = _guideCircleCenterPoint.Y;
            //圆心y坐标
            
            if (touchPoint.X == x0 )
            {
                if (touchPoint.Y > y0)
                {
                    return new Point(touchPoint.X, y0-TouchCircleRadius);
                }
                if (touchPoint.Y < y0)
                {
                    return new Point(touchPoint.X, y0 + TouchCircleRadius);
                }
            }
            if ( touchPoint.Y == y0)
            {
                if (touchPoint.X > x0)
                {
                    return new Point(x0 + TouchCircleRadius, touchPoint.Y);
                }
                if (touchPoint.X < x0)
                {
                    return new Point(x0 - TouchCircleRadius, touchPoint.Y);
                }

            }
           
            var height = Math.Abs(touchPoint.Y - y0);

            var distance = GetTwoPointDistance(_guideCircleCenterPoint, touchPoint);
            // In the general case, |dy| divided by the distance is the sine of the touch
            // direction, and scaling it by the track radius gives the vertical offset. Example:
            // center (400,300), touch (500,400): distance 141.42, diff 72.83, so pointY is 372.83
            // and pointX is 400 + sqrt(10609 - 5304.5) = 472.83.
            var diff = height/distance*TrackCircleRadius;
            double pointX=0;
            double pointY=0;
            if (touchPoint.Y > y0)
            {
                 pointY = y0 + diff;
            }
            if (touchPoint.Y < y0)
            {
                pointY = y0 - diff;
            }
            if (touchPoint.X > x0)
            {
                pointX = x0 + Math.Sqrt(Math.Pow(TrackCircleRadius, 2) - Math.Pow(pointY-y0, 2));
            }
            if (touchPoint.X < x0)
            {
                pointX = x0 - Math.Sqrt(Math.Pow(TrackCircleRadius, 2)-Math.Pow(pointY - y0,2));
            }
           
            // A coordinate left at exactly 0 is treated as not computed and yields null, and the
            // caller then skips the move.
            if(pointX!=0 && pointY!=0)
                return new Point(pointX,pointY);
            return null;
        }

        private double GetTwoPointDistance(Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) +
                    Math.Pow(p1.Y - p2.Y, 2));

        }
        private bool IsHitTouchCircle(Point touchPoint)
        {
            var touchCirclePoint = _touchCircleCenterPoint;

            if (Math.Pow(touchPoint.X - touchCirclePoint.X, 2) + Math.Pow(touchPoint.Y - touchCirclePoint.Y, 2) <=
                Math.Pow(TouchCircleRadius, 2))
            {
                return true;
            }
            return false;

        }
        #region Method: UpdateGeometry
        /// <summary>
        /// Updates the guide and touch circle geometry.
        /// </summary>
        protected void UpdateGeometry()
        {
            // Geometry is built and redrawn only when the parent area is a volume display;
            // elsewhere the change is ignored.
            var area = this.GetParentObject<VisualAreaControlBase>();
            if (area != null
                    && ScanImageControlBase.GetDisplayTarget(area) == Alsaren.Infrastructure.Enums.DisplayTarget.VolumeArea)
            {
                // The guide goes first because it sets the ring center that the touch circle uses.
                this.GenerateGuideGeometry();

                this.GenerateTouckCircleGeometry();
                //生成touch Circle
                this.InvalidateVisual();
            }
        }

        #endregion // Method: UpdateGeometry
        #region Method: OnRender

        /// <summary>
        /// Draws content of adorner
        /// </summary>
        /// <param name="drawingContext">Represents a visual context for rendering adorner content.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var area = this.GetParentObject<VisualAreaControlBase>();
            if (area != null
                    && ScanImageControlBase.GetDisplayTarget(area) == Alsaren.Infrastructure.Enums.DisplayTarget.VolumeArea)
            {
                // Nothing is drawn until the guide exists, and the touch circle is drawn only
                // together with it.
                if (GuideGeometry != null)
                {
                    //draw the guide gemetry
                    drawingContext.DrawGeometry(Brushes.SteelBlue, new Pen(Brushes.SteelBlue, 1), GuideGeometry);
                    //draw the touch track circle
                    if (TouchCircleGeometry != null)
                        drawingContext.DrawGeometry(Brushes.Transparent, new Pen(Brushes.Chartreuse, 2), TouchCircleGeometry);
                }
            }

        }

        #endregion // Method: OnRender
    }
}
