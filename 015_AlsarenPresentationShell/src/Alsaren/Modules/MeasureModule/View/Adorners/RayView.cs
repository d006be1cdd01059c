/*
 * Draws a measurement ray as one line built from a single origin point, an integer Angle and the
 * drawing area's size. It also places a text label beside the line's end. OnUpdateGeometry gets
 * the line from SpatialRelations.GetInterSectionLine and writes its ends into the one LineGeometry
 * that DefiningGeometry returns. Angle is bound one way to the DataContext. Changes to Angle,
 * AreaWidth or AreaHeight go through the same OnPointsChanged callback as the points.
 * OnUpdateAnnotation reads the end point that OnUpdateGeometry last wrote.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using System.Collections.Generic;
using System.Windows.Documents;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class RayView:MeasureAdornerViewBase
    {
       public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(int), typeof(RayView),
            new FrameworkPropertyMetadata(0, OnPointsChanged));
      
        public static readonly DependencyProperty AreaWidthProperty = DependencyProperty.Register("AreaWidth", typeof(double), typeof(RayView),
          new FrameworkPropertyMetadata(0.0, OnPointsChanged));
        public static readonly DependencyProperty AreaHeightProperty = DependencyProperty.Register("AreaHeight", typeof(double), typeof(RayView),
          new FrameworkPropertyMetadata(0.0, OnPointsChanged));
      

        /// <summary>
        /// Gets or sets a <see cref="LineGeometry"/> value.
        /// </summary>
        public LineGeometry LineGeometry { get; private set; }

        /// <summary>
        /// Gets the Geometry this MeasureAdornerViewBase defines.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                return LineGeometry;
            }
        }
         public int Angle
        {
            get
            {
              return (int)GetValue(AngleProperty) ;
            }
            set
            {
                SetValue(AngleProperty, value);
            }
        }
        public double AreaHeight
        {
            get
            {
                return (double)GetValue(AreaHeightProperty);
            }
            set
            {
                SetValue(AreaHeightProperty, value);
            }
        }
         public double AreaWidth
        {
            get
            {
                return (double)GetValue(AreaWidthProperty);
            }
            set
            {
                SetValue(AreaWidthProperty, value);
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RayView"/> class.
        /// </summary>
        public RayView()
        {
            // This one LineGeometry instance is kept for the view's life; updates only change its
            // end points.
            LineGeometry = new LineGeometry();
        }

        protected override void OnUpdateGeometry()
        {
            // With no points, or with more than one, the line keeps the ends it already had.
            if (Points != null && Points.Count == 1)
            {
                Point originCenter = Points[0];
          
                Line line = new Line();

                // The new Line is only a placeholder for the out argument, which replaces it.
                SpatialRelations.GetInterSectionLine(originCenter, Angle, AreaWidth, AreaHeight, out line);

                Point startP = line.StartPoint;
                Point endP = line.EndPoint;
                Logger.WriteLineInfo("Ray startPoint x={0}, y={1}", startP.X, startP.Y);
                Logger.WriteLineInfo("Ray endPoint x={0}, y={1}", endP.X, endP.Y);
                LineGeometry.StartPoint = startP;
                LineGeometry.EndPoint = endP;
            }
        }
        protected override void ClearAutoBinding()
        {
            base.ClearAutoBinding();
            // Removes the Angle binding made by SetAutoBinding, alongside the base bindings.
            BindingOperations.ClearBinding(this, AngleProperty);
        }

        protected override void SetAutoBinding()
        {
            base.SetAutoBinding();

            // Source is the DataContext at the time of this call. A later DataContext change
            // reaches Angle only after the bindings are cleared and set again. OneWay means values
            // flow from the source to the view only.
            Binding angleBinding = new Binding("Angle")
            {
                Mode = BindingMode.OneWay,
                Source = DataContext
            };
            SetBinding(AngleProperty, angleBinding);
        }
        protected override List<Geometry> OnUpdateCalliper()
        {
            // A ray produces no calliper marks.
            return new List<Geometry>();
        }
        protected override void OnUpdateAnnotation(out Point location, out FormattedText formattedText)
        {
            if (Points != null && Points.Count > 0)
            {
                formattedText = GetFormattedText();
                double width = formattedText.Width;
                double height = formattedText.Height;

                //避免文字中心到对齐中心的偏差，修正垂直方向位置
                double verticalRectify = (formattedText.Height - formattedText.Baseline + formattedText.Extent) / 2;
                double offsetX = 0;
                double offsetY = 0;

                // The label is anchored at the ray's end, moved up and left by CalliperSize.
                location = LineGeometry.EndPoint;
                location.Offset(-CalliperSize, -CalliperSize);

                // This version's AnnotationSetting.Alignment (Down, Middle, Top) is the base's fixed placement, under the
                // base's names for the same offsets (MeasureAdornerViewBase.OnUpdateAnnotation).
                switch (AlignmentEnum.LeftTop)
                {
                    case AlignmentEnum.RightTop:
                        offsetY = -verticalRectify;
                        break;
                    case AlignmentEnum.RightBottom:
                        offsetX = -width / 2;
                        offsetY = -height;
                        break;
                    case AlignmentEnum.LeftTop:
                        offsetX = -width;
                        offsetY = -verticalRectify;
                        break;
                }

                location.Offset(offsetX, offsetY);

                //处理边界出界情况
                if (location.X < 0)
                {
                    location.X = 0;
                }
                if (location.X > AreaWidth)
                {
                    location.X = AreaWidth;
                }
                if (location.Y < 0)
                {
                    location.Y = verticalRectify;
                }
                if (location.Y > AreaHeight)
                {
                    location.Y = AreaHeight - verticalRectify;
                }
            }
            else
            {
                // (-1, -1) with null text marks that there is nothing to label.
                location = new Point(-1, -1);
                formattedText = null;
            }
        }
    }
}
