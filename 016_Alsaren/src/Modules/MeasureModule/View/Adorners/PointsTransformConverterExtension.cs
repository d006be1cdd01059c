/*
 * Transforms a whole PointCollection by a Matrix in multi-bindings, doing for a list of points
 * what PointTransformExtension does for one point. ProvideValue hands out the per-thread shared
 * instance. Convert rejects missing or mistyped inputs with UnsetValue before it builds a new
 * transformed collection.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class PointsTransformConverterExtension : MarkupExtension, IMultiValueConverter
    {
        #region Static values
        /// <summary>
        /// One lazily created instance per thread, returned from every ProvideValue call made on
        /// that thread.
        /// </summary>
        [ThreadStatic]
        private static PointsTransformConverterExtension _converter;

        public static PointsTransformConverterExtension Converter
        {
            get { return _converter ?? (_converter = new PointsTransformConverterExtension()); }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values"><see cref="PointCollection"/>,<see cref="Matrix"/></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is PointCollection) || !(values[1] is Matrix))
                return DependencyProperty.UnsetValue;
            return TransformPointCollection((PointCollection)values[0], (Matrix)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        private static PointCollection TransformPointCollection(PointCollection pointList, Matrix matrix)
        {
            // Each call returns a new collection and leaves the source points untouched; a null or
            // empty input gives an empty collection.
            var pointCollection = new PointCollection();
            if (pointList != null && pointList.Count > 0)
            {
                foreach (Point point in pointList)
                {
                    // Points for which IsEmpty() is true are dropped, so the output can be shorter
                    // than the input and its indices need not line up with the source.
                    if (!point.IsEmpty())
                        pointCollection.Add(matrix.Transform(point));
                }
            }

            return pointCollection;
        }

        #endregion
    }
}
