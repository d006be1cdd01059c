/*
 * Validates a birthday entry. A null value passes, and the entry fails if it does not parse, lies
 * later than now, or is more than MaxAge (200) calendar years back. Only the years are subtracted,
 * so a birthday exactly 200 calendar years back passes whatever its month.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule{
    public class BirthdayValidationRule : PatientValidationRuleBase {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            var vr=new ValidationResult(true,null);
            if (value != null) {
                DateTime bir;
                if (DateTime.TryParse(value.ToString(), out bir)) {
                    if (bir>DateTime.Now || DateTime.Now.Year-bir.Year>MaxAge) {
                        vr = new ValidationResult(false, "Invalidate birthday");
                    }
                }else {
                    vr = new ValidationResult(false, "Invalidate birthday");
                }
            }
            return vr;
        }
    }
}
