/*
 * Translates quality state names into display text for XAML, mapping two states to other resource
 * keys and using any other state as its own key.
 */
using Alsaren.IUS.Common.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
namespace vCloud.Windows.Extensions {
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class QualtityTypeStateConvertExtension : MarkupExtension, IValueConverter {
        public static QualtityTypeStateConvertExtension Converter { get; private set; }
        /// <summary>
        /// The instance is created eagerly and shared by ProvideValue and by code reading
        /// Converter.
        /// </summary>
        static QualtityTypeStateConvertExtension() {
            Converter = new QualtityTypeStateConvertExtension();
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return Converter ?? (Converter = new QualtityTypeStateConvertExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value must not be null, because ToString is called on it.
            return TranslateConsultationState(value.ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }

        public static string TranslateConsultationState(string value) {
            // "None" becomes the QualityOpinion text and "Qualified" the ReportQualified text.
            if (value == "None")
                return TranslateHelper.Translate("QualityOpinion");
            if (value == "Qualified")
                return TranslateHelper.Translate("ReportQualified");
            return TranslateHelper.Translate(value.ToString());
        }

    }
}
