/*
 * Converts a mouse location, stored as fractions of the scan image size, into a point in a visual
 * area's coordinates. Convert scales the point by the image's width and height, then maps it
 * through the transform from the scan image to the visual area. As a markup extension it supplies
 * a shared per-thread instance whose ScanImage and VisualArea start unset, so that instance
 * returns UnsetValue until they are assigned.
 */
namespace Alsaren.Modules.FourD.View.MagicCut {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;
    using Alsaren.Modules.RenderModule.View.Containers.Common;

    public class MouseLocationTransformExtension : MarkupExtension, IMultiValueConverter {
        /// <summary>
        /// ThreadStatic gives each thread its own field, so Converter creates one instance per
        /// thread on first use.
        /// </summary>
        [ThreadStatic]
        static MouseLocationTransformExtension _converter;
        public static MouseLocationTransformExtension Converter {
            get {
                return MouseLocationTransformExtension._converter ?? ( MouseLocationTransformExtension._converter = new MouseLocationTransformExtension());
            }
        }

        public VisualAreaControlBase VisualArea {
            get;
            set;
        }

        public ScanImageControlBase ScanImage {
            get;
            set;
        }

        /// <summary>
        /// Returns UnsetValue when there are fewer than three values, when they are not a Point and
        /// two doubles, or when either control is unset. The bound target then keeps its default.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            var count = values != null ? values.Length : 0;
            if (values == null || count < 3 || !(values[0] is Point) || !(values[1] is double) || !(values[2] is double) || ScanImage == null || VisualArea == null) {
                return DependencyProperty.UnsetValue;
            }

            // For example, the point (0.5, 0.25) on an 800 by 600 image becomes (400, 150) before
            // it is mapped into the visual area.
            var point = TransformPoint((Point)values[0], (double)values[1], (double)values[2]);
            GeneralTransform ltm = this.ScanImage.TransformToDescendant(this.VisualArea);
            return ltm.Transform(point);
        }

        /// <summary>
        /// The conversion is one-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return MouseLocationTransformExtension.Converter;
        }
        
         static Point TransformPoint(Point point, double width, double height) {
            return new Point(point.X * width, point.Y * height);
        }

        public MouseLocationTransformExtension() {
        }
    }
}
