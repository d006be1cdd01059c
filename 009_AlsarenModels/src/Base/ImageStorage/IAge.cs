using System;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// The unit decides which of Year, Month, Week and Day carry meaning.
    /// </summary>
    public enum AgeUnits
    {
        Year,
        YearAndMonth,
        MonthAndWeek,
        WeekAndDay,
    }

    /// <summary>
    /// Only the two fields named by Unit are meaningful, for example YearAndMonth uses Year and
    /// Month.
    /// </summary>
    public interface IAge
    {
        /// <summary>
        ///     Gets year of age, if unit is year or year and month.
        /// </summary>
        int Year { get; }

        /// <summary>
        ///     Gets month of age, if unit is year and month or month and week.
        /// </summary>
        int Month { get; }

        /// <summary>
        ///     Gets week of age, if unit is month and week or week and day.
        /// </summary>
        int Week { get; }

        /// <summary>
        ///     Gets day of age, if unit is week and day.
        /// </summary>
        int Day { get; }

        /// <summary>
        ///     Gets unit of age.
        /// </summary>
        AgeUnits Unit { get; }

        /// <summary>
        ///     Gets birth day.
        /// </summary>
        DateTime? BirthDay { get; }
    }
}
