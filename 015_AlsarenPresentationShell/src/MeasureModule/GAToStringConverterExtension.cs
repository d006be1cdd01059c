/*
 * A multi-value converter formats a numeric value, given as text, in a display unit for XAML
 * bindings. It takes the source unit from the converter parameter and the target unit from the
 * second bound value. Conversion runs only when both units are in the set convertible with
 * Unit.day. Any unusable input yields an empty string instead of an exception.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class GAToStringConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cached instance; ProvideValue fills it on that
        /// thread's first use.
        /// </summary>
        [ThreadStatic]
        private static GAToStringConverterExtension _converter;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly two values, the number first and a Unit second, plus a Unit as the
            // parameter; any other shape shows nothing.
            if (values == null || values.Length != 2 || !(values[1] is Unit) || !(parameter is Unit))
                return string.Empty;

            var gaStr = values[0]==null? string.Empty:values[0].ToString();

            float ga;
            // The first value is stringified and parsed back, so a boxed float or a numeric string
            // both work; null, "" or unparsable text gives an empty result.
            if(string.IsNullOrEmpty(gaStr)||!float.TryParse(gaStr,out ga))
                return string.Empty;

            var toUnit = (Unit)values[1];
            var fromUnit = (Unit)parameter;

            var convertibleUnits = Unit.day.GetConvertibleUnits();

            if (!convertibleUnits.Contains(fromUnit) || !convertibleUnits.Contains(toUnit))
                return string.Empty;


            float destValue;
            // Failed conversions and negative results are rejected; the ">= 0" test is negated so
            // that a NaN result is rejected too.
            if (!UnitExtension.TryConvertUnit(ga, fromUnit, toUnit, out destValue) || !(destValue >= 0))
                return string.Empty;

            var destStr = toUnit.FormatedValue(destValue, true);
            // FormatedValue returns at least two strings: the first is shown as is and the second
            // goes through Translate, joined by one space.
            return String.Format("{0} {1}", destStr[0],destStr[1].Translate(true, false));
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new GAToStringConverterExtension());
        }
    }
}
