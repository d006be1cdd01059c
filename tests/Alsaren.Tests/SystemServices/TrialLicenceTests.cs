/*
 * Checks TrialLicence.To's end dates for each period, counted from a month's last day, and that an
 * undefined period throws.
 */
using System;
using Alsaren.Services.SystemServices.Licensing;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    public class TrialLicenceTests
    {
        [Fact]
        public void PeriodsRunInMonthsYearsOrDaysAndUnlimitedNeverEnds()
        {
            var start = new DateTime(2020, 1, 31);

            // From the 31st, one month ends on the 29th of a leap February, clamped to that
            // month's end.
            Assert.Equal(new DateTime(2020, 2, 29), TrialLicence.To(start, ValidPeriodEnum.OneMonth));
            Assert.Equal(new DateTime(2021, 1, 31), TrialLicence.To(start, ValidPeriodEnum.OneYear));
            Assert.Equal(new DateTime(2020, 2, 20), TrialLicence.To(start, ValidPeriodEnum.TwentyDays));
            Assert.Equal(DateTime.MaxValue, TrialLicence.To(start, ValidPeriodEnum.Unlimited));
            Assert.Throws<InvalidOperationException>(() => TrialLicence.To(start, (ValidPeriodEnum)7));
        }
    }
}
