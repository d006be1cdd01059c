/*
 * Builds a frozen, filled arrow outline wrapped in a geometry group, turned in quarter steps by
 * the orientation given to the constructor.
 */
namespace Alsaren.Modules.CommentModule
{
    using System.Windows;
    using System.Windows.Media;

    public class Arrow
    {
        public ArrowOrientation ArrowOrientation { get; private set; }

        public Geometry Geometry { get; private set; }

        public Arrow(ArrowOrientation orientation)
        {
            Geometry = CreatArrowGeometry((int)orientation);
            ArrowOrientation = orientation;
        }

        /// <summary>
        /// The orientation's integer value times 90 gives the rotation in degrees, e.g. a value of
        /// 3 gives 270; no centre is set on the transform, so it turns the figure about the origin
        /// (0,0) rather than about the arrow itself.
        /// </summary>
        private GeometryGroup CreatArrowGeometry(int angle = 0)
        {
            var symbolGeometry = new GeometryGroup();
            var myTransform = new RotateTransform { Angle = angle * 90 };
            var myPathGeometry = new StreamGeometry { Transform = myTransform, FillRule = FillRule.EvenOdd };
            using (StreamGeometryContext context = myPathGeometry.Open())
            {
                DrawArrow(context);
            }

            // Freezing makes the geometry read-only, so it can be shared and used across threads.
            myPathGeometry.Freeze();
            symbolGeometry.Children.Add(myPathGeometry);
            return symbolGeometry; // 返回键头的geometryGroup
        }

        /// <summary>
        /// Traces one closed, filled outline pointing toward larger Y: a shaft 1 unit wide from
        /// (100,100) to y=106, a head 3 units wide from x=99 to x=102, and a tip at (100.5,108);
        /// closing the figure draws the edge from (101,100) back to the start.
        /// </summary>
        private void DrawArrow(StreamGeometryContext context)
        {
            const double centerX = 100;
            const double footerY = 100;
            const double p1 = 8.0;
            const double p2 = 3.0;
            const double p3 = 1.0;
            const double p4 = 6;
            var p11 = new Point(centerX, footerY);
            var p12 = new Point(centerX, footerY + p4);
            var p13 = new Point(centerX - ((p2 - p3) / 2.0), footerY + p4);
            var p14 = new Point(centerX + (p3 / 2.0), footerY + p1);
            var p15 = new Point(centerX + p3 + ((p2 - p3) / 2.0), footerY + p4);
            var p16 = new Point(centerX + p3, footerY + p4);
            var p17 = new Point(centerX + p3, footerY);
            context.BeginFigure(p11, true /* is filled */, true /* is closed */); // 箭头horizen starting position (100, 100)
            context.LineTo(p12, true /* is stroked */, true /* is smooth join */);
            context.LineTo(p13, true /* is stroked */, true /* is smooth join */);
            context.LineTo(p14, true /* is stroked */, true /* is smooth join */);
            context.LineTo(p15, true /* is stroked */, true /* is smooth join */);
            context.LineTo(p16, true /* is stroked */, true /* is smooth join */);
            context.LineTo(p17, true /* is stroked */, true /* is smooth join */);
        }
    }
}
