/*
 * Negates a bool in both directions, so a two-way binding round-trips because ConvertBack applies
 * the same negation. ProvideValue caches one instance per thread and reuses it.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType (typeof(IValueConverter))]
    public class BoolInvertConverterExtension : MarkupExtension, IValueConverter
    {
        #region Fields (1)
        [System.ThreadStatic]
        private static BoolInvertConverterExtension _converter;
        #endregion

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return BoolInvertConverterExtension._converter ?? (BoolInvertConverterExtension._converter = new BoolInvertConverterExtension());
        }
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool. A null, such as a nullable bool holding null, or any
            // other type makes the cast throw.
            bool result = !((bool)value);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = !((bool)value);
            return result;
        }

        #endregion
    }
}
