/*
 * Colours login status text. Convert parses the bound value's text as a LoginProccessStatus and
 * maps success states to green, failure states to red, the warning state to goldenrod and anything
 * else to black. Every XAML use receives the shared instance created in the static constructor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LoginStatusToBrushConvertExtension : MarkupExtension, IValueConverter
    {
        public static LoginStatusToBrushConvertExtension Converter { get; private set; }
        static LoginStatusToBrushConvertExtension()
        {
            Converter = new LoginStatusToBrushConvertExtension();
        }

        /// <summary>
        /// Returns the shared instance, creating it only if the property is null, so all bindings
        /// share one converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LoginStatusToBrushConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                LoginPageViewModel.LoginProccessStatus status = LoginPageViewModel.LoginProccessStatus.Unknown;
                // Accepts an enum value, its name as text, or numeric text; on a failed parse,
                // TryParse sets status to the enum's zero value before the switch.
                Enum.TryParse(value.ToString(), out status);
                switch (status)
                {
                    case LoginPageViewModel.LoginProccessStatus.LoginSuccess:
                    case LoginPageViewModel.LoginProccessStatus.UpgradeSuccess:
                        return Brushes.Green;
                    case LoginPageViewModel.LoginProccessStatus.LoginServiceFail:
                    case LoginPageViewModel.LoginProccessStatus.Unknown:
                    case LoginPageViewModel.LoginProccessStatus.NotFoundUser:
                    case LoginPageViewModel.LoginProccessStatus.InvalidateAccountOrPassword:
                    case LoginPageViewModel.LoginProccessStatus.UserNotActivate:
                    case LoginPageViewModel.LoginProccessStatus.UserNotUpgrade:
                    case LoginPageViewModel.LoginProccessStatus.InvalidateLicense:
                    case LoginPageViewModel.LoginProccessStatus.MaxLoginAccount:
                    case LoginPageViewModel.LoginProccessStatus.UpgradeFailed:
                        return Brushes.Red;
                    case LoginPageViewModel.LoginProccessStatus.LoginWarning:
                        return Brushes.Goldenrod;
                    default:
                        break;
                }
            }

            // Null input and statuses not listed above, for example None, end up black.
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
