/*
 * Colours the status line of the account registration, password recovery and password change
 * flows. Convert parses the bound value's text as a RegistAccountStatus and returns green for
 * success states, red for failures, goldenrod for three listed states and black for everything
 * else. The XAML extension returns the shared converter instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class RegistAccountStatusConvertExtension : MarkupExtension, IValueConverter
    {
        public static RegistAccountStatusConvertExtension Converter { get; private set; }
        static RegistAccountStatusConvertExtension()
        {
            Converter = new RegistAccountStatusConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the instance built in the static constructor, or a new one if the property
            // is null.
            return Converter ?? (Converter = new RegistAccountStatusConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                RegistAccountStatus registStatus = RegistAccountStatus.Unknown;
                // Accepts the enum value itself or its name as text; if parsing fails, TryParse
                // leaves registStatus at the enum's zero value.
                Enum.TryParse(value.ToString(), out registStatus);
                // Unknown and any other unlisted state fall through the default branch to black.
                switch (registStatus)
                {
                    case RegistAccountStatus.Success:
                    case RegistAccountStatus.RecoverSuccess:
                    case RegistAccountStatus.ChangePasswordSuccess:
                        return Brushes.Green;
                    case RegistAccountStatus.CaptchaFailed:
                    case RegistAccountStatus.ServiceFailed:
                    case RegistAccountStatus.Timeout:
                    case RegistAccountStatus.SameAccount:
                    case RegistAccountStatus.InvalidateAccount:
                    case RegistAccountStatus.InvalidatePassword:
                    case RegistAccountStatus.InvalidateNickname:
                    case RegistAccountStatus.InvalidatePhoneOrMail:
                    case RegistAccountStatus.CaptchaInput:
                    case RegistAccountStatus.InputValidateCodeInvalidate:
                    case RegistAccountStatus.DataExist:
                    case RegistAccountStatus.DataNotFound:
                    case RegistAccountStatus.RecoverFailed:
                    case RegistAccountStatus.ValidateCode:
                    case RegistAccountStatus.ValidateCodeError:
                    case RegistAccountStatus.ChangePasswordFailed:
                        return Brushes.Red;
                    // CaptchaCode, SendPhoneMessageToFrequently and DataError are the only states
                    // shown in goldenrod.
                    case RegistAccountStatus.CaptchaCode:
                    case RegistAccountStatus.SendPhoneMessageToFrequently:
                    case RegistAccountStatus.DataError:
                        return Brushes.Goldenrod;
                    default:
                        break;
                }
            }

            // A null value also ends here.
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
