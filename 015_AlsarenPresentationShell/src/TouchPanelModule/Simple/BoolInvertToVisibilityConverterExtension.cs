/*
 * Provides a shared value converter, usable directly as a XAML markup extension, that maps a
 * true-like value to a hidden visibility and anything else to Visible. Convert reads the input
 * through ToBool and the optional flags through TryParseParameter. It then inverts the flag if
 * asked and picks the result. ConvertBack maps only Visible back to true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Alsaren.Controls.Extensions;
using System.Windows.Markup;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    /// <summary>
    /// 布尔值取反转换为Visibility
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed.")]
    public class BoolInvertToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Single instance created by the static constructor and returned by every ProvideValue
        /// call, so all uses in markup share one converter that keeps no per-use state.
        /// </summary>
        public static BoolInvertToVisibilityConverterExtension Converter { get; private set; }

        static BoolInvertToVisibilityConverterExtension()
        {
            Converter = new BoolInvertToVisibilityConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolInvertToVisibilityConverterExtension());
        }
        /// <summary>
        /// Converts a Boolean value to a Visbility type
        /// </summary>
        /// <param name="value">Boolean to convert</param>
        /// <param name="targetType">Ignored</param>
        /// <param name="parameter">Converter flags for inverting value and/or inverted Visbility</param>
        /// <param name="culture">Ignored</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var flag = this.ToBool(value);
            bool isRevert;
            Visibility invisible;
            this.TryParseParameter(parameter, out invisible, out isRevert);
            if (isRevert)
            {
                flag = !flag;
            }

            // Example: true with no flags gives Collapsed, and with the Invisible flag it gives
            // Hidden. With Revert, true gives Visible and false gives Collapsed.
            return flag ? invisible : Visibility.Visible;
        }  
            
        /// <summary>
        /// Converts a Visbility type to a Boolean value
        /// </summary>
        /// <param name="value">Visibility type to convert</param>
        /// <param name="targetType">Ignored</param>
        /// <param name="parameter">Converter flags for inverting value and/or inverted Visbility</param>
        /// <param name="culture">Ignored</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = (Visibility)value;
            return visibility == Visibility.Visible;
        }

        /// <summary>
        /// Accepts a bool or any value whose ToString parses as a Boolean without regard to case,
        /// such as the string "TRUE". Null, empty or unparseable values count as false.
        /// </summary>
        private bool ToBool(object value)
        {
            var result = false;
            if (value != null)
            {
                var boolAsString = value.ToString();
                if (string.IsNullOrEmpty(boolAsString) || !bool.TryParse(boolAsString, out result))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Without a BoolToVisibilityEnums parameter the defaults apply: no inversion, and
        /// Collapsed as the hidden value. The two flags are tested separately, so both may be set
        /// at once.
        /// </summary>
        private void TryParseParameter(object parameter, out Visibility invisible, out bool isRevert)
        {
            isRevert = false;
            invisible = Visibility.Collapsed;
            if (parameter is BoolToVisibilityEnums)
            {
                var temp = (BoolToVisibilityEnums)parameter;
                if ((temp & BoolToVisibilityEnums.Revert) != 0)
                {
                    isRevert = true;
                }

                if ((temp & BoolToVisibilityEnums.Invisible) != 0)
                {
                    invisible = Visibility.Hidden;
                }
            }
        }
    }
}
