/*
 * Turns a search-mode name into display text for binding. Convert passes the value's text to
 * TranslateConsultationState, which maps four known modes to their own translation keys, ignoring
 * case, and translates any other text as it is. A static constructor creates the shared instance
 * that ProvideValue returns.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    /// <summary>
    /// Extension: VBoxSearchMode
    /// Type: String To Display String
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class VBoxSearchModeConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance, set by the static constructor.
        /// </summary>
        public static VBoxSearchModeConverterExtension Converter { get; private set; }

        static VBoxSearchModeConverterExtension()
        {
            Converter = new VBoxSearchModeConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            if (tmpConverter == null)
            {
                tmpConverter = new VBoxSearchModeConverterExtension();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value.ToString() is called directly, so a null value throws NullReferenceException.
            return TranslateConsultationState(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null rather than throwing, so a two-way binding writes null back to the
            // source.
            return null;
        }
        /// <summary>
        /// Public and static, so code can translate a mode without a binding.
        /// </summary>
        public static string TranslateConsultationState(string value)
        {
            // Matching is case-insensitive through ToLower, so "PING" and "Ping" both give the
            // "InnerNetworkCardSearch" translation.
            if (value?.ToLower() == "ping") return TranslateHelper.Translate("InnerNetworkCardSearch");
            if (value?.ToLower() == "fixip") return TranslateHelper.Translate("FixIpAddressSearch");
            if (value?.ToLower() == "broadcast") return TranslateHelper.Translate("BroadCastSearch");
            if (value?.ToLower() == "udp") return TranslateHelper.Translate("UdpSearch");
            // Any other text, including a null value, goes to TranslateHelper.Translate unchanged.
            return TranslateHelper.Translate(value);
        }
    }
}
