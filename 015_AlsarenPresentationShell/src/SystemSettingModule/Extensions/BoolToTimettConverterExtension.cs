/*
 * A markup extension that hands every XAML use one shared converter. The converter turns a bool
 * into a translated "Am" or "Pm" label. Conversion is one-way, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;
namespace Alsaren.Presentation.Shell.SystemSettingModule.Extensions {
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToTimettConverterExtension : MarkupExtension,IValueConverter {
        private static BoolToTimettConverterExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider) {
            // this can be created directly in XAML because it has a default constructor too
            return _converter ?? (_converter = new BoolToTimettConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null or false value gives "Am" and true gives "Pm". A non-null value that is not a
            // bool throws InvalidCastException at the unboxing cast.
            return TranslateHelper.Translate((value!=null && (bool)value)? "Pm" : "Am", true, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
