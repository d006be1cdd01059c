/*
 * Builds clip geometry from one bound value: a Point for an ellipse centre and a Rect for a
 * rectangle. Both classes split the converter parameter on underscores. Each piece, together with
 * the same bound value, goes through MathConverterExtension.Converter, and each result is cast to
 * double. Each class caches one instance per thread for ProvideValue.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// Convert to the center Point of an ellipse
    /// </summary>
    public class EllipseClipConverterExtension : MarkupExtension, IValueConverter
    {
        #region Fields (1)
        [System.ThreadStatic]
        private static EllipseClipConverterExtension _converter;
        #endregion

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return EllipseClipConverterExtension._converter ?? (EllipseClipConverterExtension._converter = new EllipseClipConverterExtension());
        }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // string.Format turns a null parameter into an empty string, so Split still returns
            // one element. With fewer than two pieces, args[1] throws IndexOutOfRangeException.
            string[] args = string.Format("{0}", parameter).Split('_');

            string centerXexpression = args[0];
            string centerYexpression = args[1];
            // Both coordinates are derived from the same bound value with different expressions.
            // Each result must be a boxed double or the cast throws.
            double centerX = (double)MathConverterExtension.Converter.Convert(value, typeof(double), centerXexpression, culture);
            double centerY = (double)MathConverterExtension.Converter.Convert(value, typeof(double), centerYexpression, culture);
            return new Point(centerX, centerY);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    /// <summary>
    /// Convert to a Rect
    /// </summary>
    public class RectangleClipConverterExtension : MarkupExtension, IValueConverter
    {
        #region Fields (1)
        [System.ThreadStatic]
        private static RectangleClipConverterExtension _converter;
        #endregion

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return RectangleClipConverterExtension._converter ?? (RectangleClipConverterExtension._converter = new RectangleClipConverterExtension());
        }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter holds four underscore-separated expressions in the order x, y, width,
            // height. Fewer than four pieces throw IndexOutOfRangeException.
            string[] args = string.Format("{0}", parameter).Split('_');
            string xExpression = args[0];
            string yExpression = args[1];
            string widthExpression = args[2];
            string heightExpression = args[3];
            // All four expressions are evaluated against the same bound value, so one bound number
            // can drive both position and size.
            double x = (double)MathConverterExtension.Converter.Convert(value, typeof(double), xExpression, culture);
            double y = (double)MathConverterExtension.Converter.Convert(value, typeof(double), yExpression, culture);
            double width = (double)MathConverterExtension.Converter.Convert(value, typeof(double), widthExpression, culture);
            double height = (double)MathConverterExtension.Converter.Convert(value, typeof(double), heightExpression, culture);
            // The Rect constructor throws ArgumentException when the width or height comes out
            // negative.
            return new Rect(x,y,width,height);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
