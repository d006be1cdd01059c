/*
 * Shows an element for report items of every type except community reports, and collapses it for
 * anything else.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ReportDownloadCodeVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Cached per extension instance, so the object stored here is reused only by repeated
        /// ProvideValue calls on that same instance.
        /// </summary>
        public ReportDownloadCodeVisibilityConverterExtension Converter
        {
            get;
            private set;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ReportDownloadCodeVisibilityConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ReportType is held as text, so it is compared with the enum member's name. A null or
            // a value that is not a report item fails the is test and collapses.
            if (value != null
                && value is ReportItemViewModel
                && ((ReportItemViewModel)value).ReportType != ReportType.CommunityReport.ToString())
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
