/*
 * A WPF markup extension that is also a multi-value converter, mapping one Point through a Matrix
 * for bindings written in XAML. ProvideValue returns a shared per-thread instance, so every XAML
 * use on a thread reuses one converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;


namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class PointTransformExtension : MarkupExtension, IMultiValueConverter
    {
        #region Static values
        /// <summary>
        /// ThreadStatic gives each thread its own lazily created instance, so one converter object
        /// is not shared across threads.
        /// </summary>
        [ThreadStatic]
        private static PointTransformExtension _converter;

        public static PointTransformExtension Converter
        {
            get { return _converter ?? (_converter = new PointTransformExtension()); }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values"><see cref="Point"/>,<see cref="Matrix"/></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values, or values of the wrong type, yield UnsetValue, so the binding
            // falls back to its fallback value instead of throwing.
            if (values == null || values.Length < 2 || !(values[0] is Point) || !(values[1] is Matrix))
                return DependencyProperty.UnsetValue;
            return TransformPoint((Point)values[0], (Matrix)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported by this converter.
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        private static Point TransformPoint(Point point, Matrix matrix)
        {
            return matrix.Transform(point);
        }
        #endregion
    }
}
