/*
 * A XAML markup extension that is also a value converter, turning an integer index into a letter
 * label.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    public class FetusIndexToDescriptionConverterExtension : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every use in markup gets the same lazily created static instance.
            return _converter ?? (_converter = new FetusIndexToDescriptionConverterExtension());
        }

        private static FetusIndexToDescriptionConverterExtension _converter = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int && parameter is int)
            {
                int index = (int) value;
                int count = (int) parameter;
                // Adding 65 maps 0 to 'A', 1 to 'B' and so on; index 1 with count 3 gives "B/3",
                // while a count of 1 or less gives just "B".
                return count > 1 ? $"{(char) (index + 65)}/{count}" : $"{(char) (index + 65)}";
            }

            // Non-integer value or parameter leaves the target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
