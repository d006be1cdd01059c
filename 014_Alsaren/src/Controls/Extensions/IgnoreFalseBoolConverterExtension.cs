/*
 * Passes only true through a binding in either direction; false becomes Binding.DoNothing, so the
 * other side keeps its current value. The static Converter property exposes the same per-thread
 * instance that ProvideValue returns, for use from code.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class IgnoreFalseBoolConverterExtension : MarkupExtension, IValueConverter
    {
        [System.ThreadStatic]
        private static IgnoreFalseBoolConverterExtension _converter;

        public static IgnoreFalseBoolConverterExtension Converter
        {
            get { return _converter ?? (_converter = new IgnoreFalseBoolConverterExtension()); }
        }

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value makes the cast throw.
            bool boolValue = (bool)value;
            if (boolValue)
            {
                return boolValue;
            }
            else
                return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A target that changes to false therefore never writes false back to the source; only
            // true is pushed.
            bool boolValue = (bool)value;
            if (boolValue)
            {
                return boolValue;
            }
            else
                return Binding.DoNothing;
        }

        #endregion
    }
}
