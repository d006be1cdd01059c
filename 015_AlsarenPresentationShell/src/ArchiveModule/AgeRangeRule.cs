/*
 * Validates an age entry for a WPF binding: a null value passes, and any other value must parse as
 * an integer from 0 to the shared MaxAge of 200 inclusive, or the result carries an error message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule{
    /// <summary>
    /// 年龄的有效性验证。
    /// </summary>
    public class AgeRangeRule : PatientValidationRuleBase{
        #region Fields

        const int Min = 0;

        #endregion

        #region Overrides of ValidationRule

        /// <summary>
        /// 当重写时，在派生类中检查指定的对象值是否有效。
        /// </summary>
        /// <param name="value">要检验的对象值。</param>
        /// <param name="cultureInfo">要使用的区域性。</param>
        /// <returns>
        /// 如果该值有效，则为 <see cref="F:System.Windows.Controls.ValidationResult.ValidResult"/>。 如果该值无效，通常会提供规则失败原因的说明。
        /// </returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            int d;
            // Example: "45" passes, while "-1", "201", "4.5" and "abc" fail; an empty string fails
            // because it does not parse as an integer.
            if (value == null || (
                int.TryParse(value.ToString(), out d)
                && d >= Min 
                && d <= MaxAge)) {
                return new ValidationResult(true, null);
            }
            return new ValidationResult(false, "Invalide age");
        }

        #endregion
    }
}
