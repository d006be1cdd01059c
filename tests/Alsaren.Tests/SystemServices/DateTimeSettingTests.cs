/*
 * Checks SystemDateTime's static date and time formats under the en-US culture. One test sets the
 * twelve-hour and year-month-day formats and reads back the shown date, hour and AM/PM; the other
 * feeds dates that don't parse in the shown format and expects false. Each test gives the thread
 * its culture back and empties the formats it set, because SystemDateTime keeps them in static
 * state that the "Foundation statics" collection shares.
 */
using System;
using System.Globalization;
using System.Threading;
using Alsaren.Services.SystemServices.SpecificSettings;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The workstation runs in a named culture (the shown date format is set on a copy of it).
    /// </summary>
    [Collection("Foundation statics")]
    public class DateTimeSettingTests
    {
        [Fact]
        public void TheShownDateAndTwelveHourTimeFollowTheChosenFormats()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                SystemDateTime.CurrentTimeFormat = SystemDateTime.TimeFormatString12Hours;
                SystemDateTime.CurrentDateFormat = SystemDateTime.DateFormatYearMonthDay;
                // Reading the clock before and after InitialDateTime brackets the moment it read,
                // so the asserts accept either side of a day or hour change that falls in between.
                var before = DateTime.Now;
                SystemDateTime.InitialDateTime();
                var after = DateTime.Now;

                Assert.Contains(SystemDateTime.CurrentDate, new[] { before.ToString("yyyy-MM-dd"), after.ToString("yyyy-MM-dd") });
                // Maps the 24-hour clock onto 1 to 12: hour 0 gives (0 + 11) % 12 + 1 = 12, hour
                // 13 gives 24 % 12 + 1 = 1, and hour 12 stays 12.
                Assert.Contains(SystemDateTime.CurrentHour, new[] { (before.Hour + 11) % 12 + 1, (after.Hour + 11) % 12 + 1 });
                Assert.Contains(SystemDateTime.CurrentTt, new[] { before.Hour < 12 ? TimeTt.Am : TimeTt.Pm, after.Hour < 12 ? TimeTt.Am : TimeTt.Pm });
            }
            finally
            {
                // Empties the static formats so that later tests don't start with the twelve-hour,
                // year-month-day setting.
                SystemDateTime.CurrentDateFormat = string.Empty;
                SystemDateTime.CurrentTimeFormat = string.Empty;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ADateThatDoesNotParseInTheShownFormatChangesNothing()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            using (new ModelSettings())
            {
                try
                {
                    SystemDateTime.CurrentDateFormat = SystemDateTime.DateFormatYearMonthDay;

                    // Null, free text, an empty string and a day-first string all fail to parse as
                    // year-month-day, so each call returns false.
                    Assert.False(SystemDateTime.TryChangedLocalDate(null));
                    Assert.False(SystemDateTime.TryChangedLocalDate("no date"));
                    Assert.False(SystemDateTime.ChangedLocalDateTime(string.Empty, 10, 0, 0, TimeTt.Am));
                    Assert.False(SystemDateTime.ChangedLocalDateTime("31-12-2024", 10, 0, 0, TimeTt.Am));
                }
                finally
                {
                    SystemDateTime.CurrentDateFormat = string.Empty;
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
