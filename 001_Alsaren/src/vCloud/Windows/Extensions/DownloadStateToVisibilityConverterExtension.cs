/*
 * Shows an element only while a download is running or paused, for one-way bindings on a
 * DownloadState value or its name.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DownloadStateToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Like the colour converter, this is cached per extension instance rather than statically.
        /// </summary>
        public DownloadStateToVisibilityConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new DownloadStateToVisibilityConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var val = DownloadState.Stopped;
                // For example, "Paused" parses and gives Visible, while "Stopped" parses but gives
                // Hidden.
                if (Enum.TryParse(value.ToString(), out val)
                    && (val == DownloadState.Running || val == DownloadState.Paused))
                {
                    return Visibility.Visible;
                }
            }

            // Hidden, not Collapsed, so the element keeps its layout space and nearby content does
            // not shift when a download stops, fails or the value is null.
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
