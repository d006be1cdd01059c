/*
 * Colours a password-recovery status message for a one-way binding. Statuses that report success
 * are green, the listed failure statuses are red, and anything else, including null, is black. The
 * converter object is created once in the static constructor and handed out by every ProvideValue
 * call.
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
    internal class RecoverPasswordStatusConvertExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Assigned in the static constructor, so the null check in ProvideValue finds it already
        /// set.
        /// </summary>
        public static RecoverPasswordStatusConvertExtension Converter { get; private set; }

        static RecoverPasswordStatusConvertExtension()
        {
            Converter = new RecoverPasswordStatusConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            RecoverPasswordStatusConvertExtension converter = Converter;
            if (converter == null)
            {
                converter = new RecoverPasswordStatusConvertExtension();
                Converter = converter;
            }
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var status = RecoverPasswordStatus.VerifyCodeInvalid;
                // The parse result is not checked. When the text is not a status name, TryParse
                // sets status to the enum's zero value, and the switch runs on that value.
                Enum.TryParse(value.ToString(), out status);
                // VerifyCodeInvalid, the initial value, is in neither list, so it reaches the
                // default branch and gives black, as does any status not named in a case.
                switch (status)
                {
                    case RecoverPasswordStatus.UpdateSucess:
                    case RecoverPasswordStatus.SendVerifyCode:
                    case RecoverPasswordStatus.VerifyResetCodeSucess:
                        return Brushes.Green;
                    case RecoverPasswordStatus.PasswordNotEqual:
                    case RecoverPasswordStatus.PasswordIllegal:
                    case RecoverPasswordStatus.AuthCodeInvalid:
                    case RecoverPasswordStatus.AuthCodeTimeout:
                    case RecoverPasswordStatus.AccountNotExists:
                    case RecoverPasswordStatus.UpdateFail:
                    case RecoverPasswordStatus.MissAccount:
                    case RecoverPasswordStatus.WrongAccount:
                    case RecoverPasswordStatus.MissAuthCode:
                    case RecoverPasswordStatus.VerifyResetCodeTimeout:
                    case RecoverPasswordStatus.MissPassword:
                    case RecoverPasswordStatus.MissPasswordAgain:
                    case RecoverPasswordStatus.MissVerifyCode:
                    case RecoverPasswordStatus.VerifyResetCodeFail:
                    case RecoverPasswordStatus.VerifyResetCodeInvalid:
                    case RecoverPasswordStatus.WrongAuthCode:
                    case RecoverPasswordStatus.SendVerifyCodeFail:
                        // Each of these names a missing, wrong, expired or failed input or step.
                        return Brushes.Red;
                    default:
                        return Brushes.Black;
                }
            }
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
