/*
 * View models for the decade and year pages of a date picker. DecadeVm owns ten DateTimeVm cells
 * and YearVm owns twelve, each created once in its constructor and then reused. Setting Decade or
 * DateTime rewrites the DateTime of every cell. Each cell then rebuilds its Description with a
 * formatter it picked in its constructor from its CalendarMode: day number, month name or year.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Controls;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class DecadeVm : ViewModel
    {
        /// <summary>
        /// This offset is added to every computed year. At 0, Decade 1990 fills the cells with 1990
        /// through 1999.
        /// </summary>
        internal static readonly int DecadeStart = 0;

        private readonly NotificationList<DateTimeVm> _years;
        public IReadableList<DateTimeVm> Years
        {
            get { return _years; }
        }

        private int _decade;
        public int Decade
        {
            get { return _decade; }
            set
            {
                if (_decade != value)
                {
                    _decade = value;
                    RaisePropertyChanged(() => Decade);
                    // This runs only after a real change, so assigning the current value leaves
                    // the cells and Description untouched.
                    OnDecadeChanged();
                }
            }
        }

        private void OnDecadeChanged()
        {
            Description = string.Format("{0}s", Decade);

            // Indexes 0 to 9 depend on the constructor having added exactly ten cells. Decade 2020
            // gives January 1 of 2020 through 2029. A resulting year outside 1 to 9999 makes the
            // DateTime constructor throw.
            for (int i = 0; i < 10; i++)
            {
                _years[i].DateTime = new DateTime(Decade + i + DecadeStart, 1, 1);
            }

        }
        public DecadeVm()
        {
            _years = new NotificationList<DateTimeVm>();

            for (int i = 0; i < 10; i++)
            {
                _years.Add(new DateTimeVm(CalendarMode.Decade));
            }

        }
    }

    public class YearVm : ViewModel
    {
        private readonly NotificationList<DateTimeVm> _months;

        public IReadableList<DateTimeVm> Months
        {
            get { return _months; }
        }

        private DateTime _dateTime;
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                // Only the year is compared, so a value in the same year is dropped completely and
                // _dateTime is not updated. Going from 2024-03-05 to 2024-07-01 keeps 2024-03-05.
                if (_dateTime.Year != value.Year)
                {
                    _dateTime = value;
                    RaisePropertyChanged(() => DateTime);
                    OnDateTimeChanged();
                }
            }
        }

        private void OnDateTimeChanged()
        {
            Description = string.Format("{0}", DateTime.Year);

            // Month cells get day 1 of months 1 through 12 of the current year.
            for (int i = 0; i < 12; i++)
            {
                _months[i].DateTime = new DateTime(DateTime.Year, i + 1, 1);
            }
        }

        public YearVm()
        {
            _months = new NotificationList<DateTimeVm>();
            for (int i = 0; i < 12; i++)
            {
                _months.Add(new DateTimeVm(CalendarMode.Year));
            }
        }

    }

    public class DateTimeVm : ViewModel
    {
        /// <summary>
        /// Chosen once in the constructor from the mode and invoked on every DateTime change.
        /// </summary>
        private readonly Func<DateTime, string> _toDescription;

        private DateTime _dateTime;
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (_dateTime != value)
                {
                    _dateTime = value;
                    RaisePropertyChanged(() => DateTime);
                    // Description is refreshed only after DateTime has raised its own
                    // notification.
                    Description = _toDescription.Invoke(DateTime);
                }
            }
        }

        public CalendarMode CalendarMode { get; private set; }

        public DateTimeVm(CalendarMode calendarMode)
        {
            CalendarMode = calendarMode;

            switch (calendarMode)
            {
                case CalendarMode.Month:
                    _toDescription = ToDay;
                    break;
                case CalendarMode.Year:
                    _toDescription = ToMonthName;
                    break;
                case CalendarMode.Decade:
                    _toDescription = ToYear;
                    break;
            }
        }

        private static string ToYear(DateTime dateTime)
        {
            return string.Format("{0}", dateTime.Year);
        }

        private static string ToMonthName(DateTime dateTime)
        {
            // The month name follows the application's Language setting, not the thread culture.
            return DisplayDateConverterExtension.GetMonthName(dateTime);
        }

        private static string ToDay(DateTime dateTime)
        {
            return string.Format("{0}", dateTime.Day);
        }
    }

}
