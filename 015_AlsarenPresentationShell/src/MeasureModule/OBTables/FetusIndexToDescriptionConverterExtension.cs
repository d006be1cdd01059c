/*
 * Turns a zero-based fetus index into a letter label for binding, adding the fetus count when
 * there is more than one. XAML uses it directly as a markup extension that hands out one shared
 * converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public class FetusIndexToDescriptionConverterExtension : MarkupExtension, IValueConverter
    {
        private static FetusIndexToDescriptionConverterExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates one static instance on first use, so every XAML use shares the same
            // converter.
            return _converter ?? (_converter = new FetusIndexToDescriptionConverterExtension());
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int && parameter is int)
            {
                int index = (int)value;
                int totalFetus = (int)parameter;
                if (totalFetus > 1)
                {
                    // Index 0 maps to 'A' through character code 65, so index 1 with 3 fetuses
                    // gives "B/3".
                    return string.Format("{0}/{1}", (char)(index + 65), totalFetus);
                }
                else
                    return string.Format("{0}", (char)(index + 65));
            }
            // A value or parameter that is not an int leaves the binding target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
