/*
 * Validates an expected date, which must not lie in the past. A null value passes, text that does
 * not parse fails, and each failure reuses the birthday message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule{
    public class EDDValidationRule : PatientValidationRuleBase {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            var vr=new ValidationResult(true,null);
            if (value != null) {
                DateTime edd;
                if (DateTime.TryParse(value.ToString(), out edd)) {
                    // Compares against the current time, so a date for today, parsed as midnight,
                    // already fails here.
                    if (edd < DateTime.Now ) {
                        vr = new ValidationResult(false, "Invalidate birthday");
                    }
                }else {
                    vr = new ValidationResult(false, "Invalidate birthday");
                }
            }
            return vr;
        }

        /// <summary>
        /// This overload compares only the date parts, so today passes. It is internal and takes a
        /// value that is already a DateTime.
        /// </summary>
        internal static ValidationResult Validate(DateTime dateTime) {
            if (dateTime.Date < DateTime.Now.Date)
                return new ValidationResult(false, "Invalidate birthday");
            return new ValidationResult(true, null);
        }
    }
}
