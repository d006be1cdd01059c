/*
 * Builds the geometry of a ring-shaped progress indicator from a multi-binding of the value, its
 * range, the element's actual size and the stroke thickness. Below the maximum it returns a path
 * whose first figure is a band between an outer and an inner circle, with the corner points placed
 * by GetPointByAngel starting from the top. At or above the maximum it returns two concentric
 * ellipses that form a full ring. The class is both the markup extension and the converter, and
 * ConvertBack is not supported.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class CircleProgressValueConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Caches the converter that ProvideValue returns; it is a separate object from the
        /// extension that creates it.
        /// </summary>
        public CircleProgressValueConverterExtension Converter
        {
            get;
            private set;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //获取进入值
            double Value = System.Convert.ToDouble(values[0]);
            double MinValue = System.Convert.ToDouble(values[1]);
            double MaxValue = System.Convert.ToDouble(values[2]);
            double ActualWidth = System.Convert.ToDouble(values[3]);
            double ActualHeight = System.Convert.ToDouble(values[4]);
            // Values must arrive in the order value, minimum, maximum, actual width, actual
            // height, stroke thickness. The ring is centred in the square that fits the smaller
            // side, so a 100 by 60 element gives centre (30,30) and outer radius 30.
            double CenterPointAndRadius = Math.Min(ActualWidth, ActualHeight) / 2;
            double StrokeThickness = System.Convert.ToDouble(values[5]);

            if (Value < MaxValue)
            {
                PathGeometry MyPathGeometry = new PathGeometry();
                bool IsLargeArc = false;
                // This is progress in degrees, so value 25 in the range 0..100 gives 90. The band
                // covers the remaining 360 minus this angle, so it needs a large arc when more
                // than 180 degrees remain.
                double ValueAngel = ((Value - MinValue) / (MaxValue - MinValue)) * 360;
                if ((360 - ValueAngel) > 180)
                {
                    IsLargeArc = true;
                }
                #region 定义每个点
                //半径
                double R = CenterPointAndRadius;
                // This is the inner radius. A stroke thicker than the outer radius leaves nothing
                // to draw, so null is returned.
                double _r = CenterPointAndRadius - StrokeThickness;
                //半径无效
                if (_r < 0)
                {
                    return null;
                }
                //中心点
                Point CenterPoint = new Point(CenterPointAndRadius, CenterPointAndRadius);
                // Angles run clockwise from twelve o'clock, so 360 is the top point. With 90
                // degrees of progress the end points sit at angle 270, on the left side.
                Point R_Start = GetPointByAngel(CenterPoint, R, 360);
                Point R_End = GetPointByAngel(CenterPoint, R, 360 - ValueAngel);
                Point _R_Start = GetPointByAngel(CenterPoint, _r, 360);
                Point _R_End = GetPointByAngel(CenterPoint, _r, 360 - ValueAngel);
                #endregion

                #region 定义1段圆弧
                //定义1段圆弧
                PathFigure MyPathFigure = new PathFigure()
                {
                    StartPoint = R_Start,
                    Segments =
                    {
                        new ArcSegment()//外侧的圆弧
                         {
                             // The outer arc runs clockwise from the top to the end angle and a
                             // line steps inward. The inner arc then runs back counterclockwise
                             // and a last line closes the figure, so it encloses only the band.
                             Point=R_End,
                             IsLargeArc=IsLargeArc,
                             Size=new Size(R,R),
                             SweepDirection = SweepDirection.Clockwise
                         },
                        new LineSegment(){
                            Point=_R_End
                        },
                        new ArcSegment()//内侧的圆弧
                         {
                             Point=_R_Start,
                             IsLargeArc=IsLargeArc,
                             Size=new Size(_r,_r),
                             SweepDirection = SweepDirection.Counterclockwise
                         },
                        new LineSegment(){
                            Point=R_Start
                        }
                    },
                };
                #endregion

                MyPathGeometry.Figures.Add(MyPathFigure);

                MyPathGeometry.Figures.Add(new PathFigure()
                {
                    StartPoint = new Point(0, 0),
                    Segments =
                    {
                        new LineSegment()
                        {
                            Point = new Point(ActualHeight,ActualWidth),
                        },
                    },
                    IsClosed = true
                });
                return MyPathGeometry;
            }
            else
            {
                // At or above the maximum, GeometryGroup's default even-odd fill turns the inner
                // ellipse into a hole. That leaves a full ring as wide as the stroke thickness.
                return new GeometryGroup()
                {
                    Children =
                    {
                        new EllipseGeometry(new Point(CenterPointAndRadius, CenterPointAndRadius), CenterPointAndRadius, CenterPointAndRadius),
                        new EllipseGeometry(new Point(CenterPointAndRadius, CenterPointAndRadius), CenterPointAndRadius - StrokeThickness, CenterPointAndRadius - StrokeThickness)
                    }
                };
            }
        }

        /// <summary>
        /// 通过中心点 角度和半径求点的坐标
        /// </summary>
        private Point GetPointByAngel(Point CenterPoint, double r, double angel)
        {
            // Sine gives the horizontal offset, and cosine is subtracted because screen Y grows
            // downward. For example, angle 90 with radius 10 around (30,30) gives (40,30).
            return new Point()
            {
                X = Math.Sin((angel * Math.PI) / 180) * r + CenterPoint.X,
                Y = CenterPoint.Y - Math.Cos((angel * Math.PI) / 180) * r
            };
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new CircleProgressValueConverterExtension());
        }
    }
}
