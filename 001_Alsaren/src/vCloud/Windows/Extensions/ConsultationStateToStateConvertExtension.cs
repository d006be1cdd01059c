/*
 * Turns consultation state names into translated display text, both as a XAML value converter and
 * through a static helper that can also append a queuing number.
 */
using Alsaren.IUS.Common.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
namespace vCloud.Windows.Extensions {
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ConsultationStateToStateConvertExtension : MarkupExtension, IValueConverter {
        public static ConsultationStateToStateConvertExtension Converter { get; private set; }
        /// <summary>
        /// Created eagerly so that XAML uses and code reading Converter share one instance.
        /// </summary>
        static ConsultationStateToStateConvertExtension() {
            Converter = new ConsultationStateToStateConvertExtension();
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return Converter ?? (Converter = new ConsultationStateToStateConvertExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value must not be null because ToString is called on it; no queuing number is
            // passed here, so "Handled" gets only its plain translation.
            return TranslateConsultationState(value.ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }

        /// <summary>
        /// Some states map to a different resource key, such as "Withdrawn" to "Withdrawned"; any
        /// other state is used as its own key.
        /// </summary>
        public static string TranslateConsultationState(string value , string queuingNumber = "") {
            // Example: value "Handled" with queuingNumber "7" gives the translated "Handled", a
            // comma, then the translated CurrentQueuingNumber text formatted with "7".
            if(value == "Handled" && !string.IsNullOrEmpty(queuingNumber))
            {
                return  TranslateHelper.Translate("Handled") + "," + string.Format(TranslateHelper.Translate("CurrentQueuingNumber"),queuingNumber);
            }
            if (value == "Started")
                return TranslateHelper.Translate("Consultationing");
            if (value == "ReportUploading")
                return TranslateHelper.Translate("ConsultationReportUploading");
            if (value == "ReportUploadFailed")
                return TranslateHelper.Translate("ConsultationReportUploadFailed");
            if (value == "Withdrawn")
                return TranslateHelper.Translate("Withdrawned");
            return TranslateHelper.Translate(value.ToString());
        }

    }
}
