/*
 * Turns a download state into a brush for a one-way WPF binding: green while a download is running
 * or paused, red on error and white otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DownloadStateToColorConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// This is an instance property, not a static one. The first ProvideValue on an extension
        /// instance creates a second object, stores it here and returns it, and later calls on that
        /// same instance reuse it.
        /// </summary>
        public DownloadStateToColorConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new DownloadStateToColorConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var val = DownloadState.Stopped;
                // Parsing the ToString output accepts both a boxed DownloadState and its name as
                // text. A value that does not parse, such as an unknown name, falls through to
                // white.
                if (Enum.TryParse(value.ToString(), out val))
                {
                    if (val == DownloadState.Running || val == DownloadState.Paused)
                    {
                        return Brushes.Green;
                    }

                    if (val == DownloadState.Error)
                    {
                        return Brushes.Red;
                    }
                }
            }

            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
