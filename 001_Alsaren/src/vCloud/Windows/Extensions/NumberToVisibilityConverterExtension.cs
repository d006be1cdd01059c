/*
 * Shows an element when a bound value counts as true: a positive number, or a Visibility that is
 * already Visible. An optional BoolToVisibilityEnums parameter with the Revert flag flips the
 * result. The output is always Visible or Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class NumberToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own lazily created instance, since the field starts
        /// null on every thread.
        /// </summary>
        [ThreadStatic]
        private static NumberToVisibilityConverterExtension _converter;

        public static NumberToVisibilityConverterExtension Converter
        {
            get { return _converter ?? (_converter = new NumberToVisibilityConverterExtension()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isTrue = ToBool(value);
            Visibility invisible;
            bool isRevert;
            TryParseParameter(parameter, out invisible, out isRevert);
           if(isRevert)
            {
                isTrue = !isTrue;
            }
            return isTrue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a Visibility; only Visible maps back to true.
            return (Visibility)value == Visibility.Visible;
        }

        private void TryParseParameter(object parameter, out Visibility invisible, out bool isRevert)
        {
            isRevert = false;
            invisible = Visibility.Collapsed;
            // Flags are tested with bitwise AND, so one parameter can combine several.
            if (parameter is BoolToVisibilityEnums)
            {
                var type = (BoolToVisibilityEnums)parameter;
                if ((type & BoolToVisibilityEnums.Revert) != 0)
                {
                    isRevert = true;
                }
                if ((type & BoolToVisibilityEnums.InvisibleHidden) != 0)
                {
                    invisible = Visibility.Hidden;
                }
            }
        }

        private bool ToBool(object value)
        {
            bool boolValue = false;
            // Null counts as false.
            if (value != null)
            {
                if(value is Visibility)
                {
                    boolValue = (Visibility)value == Visibility.Visible ? true : false;
                }
                else
                {
                    decimal doubleValue;
                    // Any other value is parsed as a decimal from its text with the current
                    // culture: "3" is true, while "0", "-1", "abc" and a bool's "True" are false.
                    if (decimal.TryParse(value.ToString(), out doubleValue))
                    {
                        if (doubleValue > 0)
                        {
                            boolValue = true;
                        }
                    }
                }
               
            }
            return boolValue;
        }
    }
}
