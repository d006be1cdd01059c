/*
 * Shows an element only when the bound login status is VersionNotSupport. Convert parses the
 * value's text as a LoginProccessStatus and returns Visible for that single state and Collapsed
 * otherwise. Every XAML use shares the instance built in the static constructor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LoginStatusToErrorFlagConvertExtension : MarkupExtension, IValueConverter
    {
        public static LoginStatusToErrorFlagConvertExtension Converter { get; private set; }
        static LoginStatusToErrorFlagConvertExtension()
        {
            Converter = new LoginStatusToErrorFlagConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LoginStatusToErrorFlagConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                LoginPageViewModel.LoginProccessStatus status = LoginPageViewModel.LoginProccessStatus.Unknown;
                // Text that doesn't parse leaves status at the enum's zero value, which is then
                // compared like any other value.
                Enum.TryParse(value.ToString(), out status);
                if (status == LoginPageViewModel.LoginProccessStatus.VersionNotSupport)
                {
                    return Visibility.Visible;
                }
            }

            // Collapsed also covers a null value, so the element takes no layout space.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
