using System;
using Alsaren.Services.SystemServices.Licensing;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    public class TrialLicenceTests
    {
        /// <summary>
        /// 24 bits, most significant first: year - 2010 (8), month - 1 (4), day - 1 (5), period (5),
        /// reserved (2). 0x0B 0x27 0x38 is 2021-03-15 for seven days.
        /// </summary>
        private static readonly byte[] SevenDaysFrom20210315 = { 0x0B, 0x27, 0x38 };

        [Fact]
        public void ATrialCodeGivesItsStartAndPeriodAndExpires()
        {
            var licence = new TrialLicenceManager().DecodeTrialLicence(SevenDaysFrom20210315);

            Assert.Equal(new DateTime(2021, 3, 15), licence.StartDateTime);
            Assert.Equal(ValidPeriodEnum.SevenDays, licence.ValidPeriod);

            var trial = new TrialFeature { Id = FeatureEnum.ECG, StartDate = licence.StartDateTime, ValidPeriod = licence.ValidPeriod };
            Assert.Equal(new DateTime(2021, 3, 22), trial.ExpiredDate);
            Assert.True(DateTime.Now > trial.ExpiredDate);
            Assert.Equal(SevenDaysFrom20210315, new TrialLicenceManager().EncodeTrialLicence(licence));
        }

        [Fact]
        public void PeriodsRunInMonthsYearsOrDaysAndUnlimitedNeverEnds()
        {
            var start = new DateTime(2020, 1, 31);

            Assert.Equal(new DateTime(2020, 2, 29), TrialLicence.To(start, ValidPeriodEnum.OneMonth));
            Assert.Equal(new DateTime(2021, 1, 31), TrialLicence.To(start, ValidPeriodEnum.OneYear));
            Assert.Equal(new DateTime(2020, 2, 20), TrialLicence.To(start, ValidPeriodEnum.TwentyDays));
            Assert.Equal(DateTime.MaxValue, TrialLicence.To(start, ValidPeriodEnum.Unlimited));
            Assert.Throws<InvalidOperationException>(() => TrialLicence.To(start, (ValidPeriodEnum)7));
        }

        [Fact]
        public void MalformedCodesAndDatesAreRefused()
        {
            var manager = new TrialLicenceManager();

            Assert.Throws<ArgumentException>(() => manager.DecodeTrialLicence(new byte[] { 0x0B, 0x27 }));
            Assert.Throws<FormatException>(() => manager.EncodeTrialLicence(new TrialLicence { StartDateTime = new DateTime(2009, 12, 31), ValidPeriod = ValidPeriodEnum.OneMonth }));
            Assert.Throws<FormatException>(() => new TrialFeature { ValidPeriod = ValidPeriodEnum.OneMonth }.ExpiredDate);
        }
    }
}
