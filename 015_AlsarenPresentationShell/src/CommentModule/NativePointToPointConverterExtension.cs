namespace Alsaren.Presentation.Shell.CommentModule
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// A code-only <see cref="IMultiValueConverter"/> made available in XAML as a MarkupExtension.
    /// </summary>
    public class NativePointToPointConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Each thread caches its own shared instance. The converter holds no state, so every use
        /// of the extension on that thread gets the same object.
        /// </summary>
        [System.ThreadStatic]
        private static NativePointToPointConverterExtension _instance;

        /// <summary>
        /// Expects values as [native Point, Matrix from native to render space, item height, item
        /// width].
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // handle when visual tree is not complete yet
            if (values[1] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // Only the matrix is checked for UnsetValue. Height and width must already be doubles.
            var native2Render = (Matrix)values[1];
            var itemHeight = (double)values[2];
            var itemWidth = (double) values[3];

            // The result is shifted by half the item size so the item is centred on the point,
            // e.g. a point mapped to (300, 200) for a 40×20 item gives (280, 190).
            var virtualScreenPoint = native2Render.Transform((Point)values[0]);

            // create a center origin vector based on v, and convert to that new vector space
            virtualScreenPoint.Offset(-itemWidth / 2, -itemHeight / 2);

            return virtualScreenPoint;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #region MarkupExtension Members

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new NativePointToPointConverterExtension());
        }

        #endregion
    }
}
