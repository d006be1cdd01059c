/*
 * Turns a test quality state into an icon bitmap. It parses the value's text as Quality, picks an
 * image name for a passed, failed or ready-to-test state, loads that image's bytes through
 * LoadImageHelper.LoadImageBytes, and converts them with BytesToBitmapSource. Its markup extension
 * creates the shared instance on the first ProvideValue call and reuses it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TestQualityToIconConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Null until the first ProvideValue call sets it.
        /// </summary>
        public static TestQualityToIconConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            if (tmpConverter == null)
            {
                tmpConverter = new TestQualityToIconConverterExtension();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte[] bytes = null;
            // value.ToString() is called directly, so a null value throws NullReferenceException.
            if (Enum.TryParse(value.ToString(), out Quality state))
            {
                // At most one of these three checks can match, since state holds a single value.
                if (state == Quality.TestingPass)
                {
                    bytes = LoadImageHelper.LoadImageBytes("SendSuccess");
                }
                if (state == Quality.TestingFail)
                {
                    bytes = LoadImageHelper.LoadImageBytes("SendFail");
                }
                if (state == Quality.ReadyToTest)
                {
                    bytes = LoadImageHelper.LoadImageBytes("Loading");
                }
            }
            // Any other state, or text that does not parse, leaves bytes null, and that null is
            // passed on to BytesToBitmapSource.
            return bytes.BytesToBitmapSource();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
