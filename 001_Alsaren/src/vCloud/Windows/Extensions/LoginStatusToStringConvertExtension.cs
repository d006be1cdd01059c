/*
 * Turns a login status into user-facing message text: the None and LoginSuccess states give an
 * empty string, and any other status is shown through TranslateHelper. The shared instance from
 * the static constructor is handed to every XAML use.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LoginStatusToStringConvertExtension : MarkupExtension, IValueConverter
    {
        public static LoginStatusToStringConvertExtension Converter { get; private set; }

        static LoginStatusToStringConvertExtension()
        {
            Converter = new LoginStatusToStringConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LoginStatusToStringConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                LoginPageViewModel.LoginProccessStatus status = LoginPageViewModel.LoginProccessStatus.Unknown;
                Enum.TryParse(value.ToString(), out status);
                // Parsing only decides whether to hide the text; the key translated below is the
                // value's own text, not the parsed status.
                switch (status)
                {
                    case LoginPageViewModel.LoginProccessStatus.None:
                    case LoginPageViewModel.LoginProccessStatus.LoginSuccess:
                        return string.Empty;
                    default:
                        break;
                }

                // For example, a value of NotFoundUser is looked up under the key "NotFoundUser".
                return TranslateHelper.Translate(value.ToString());
            }

            // A null value shows no text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
