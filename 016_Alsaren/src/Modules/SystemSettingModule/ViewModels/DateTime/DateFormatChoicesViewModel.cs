/*
 * Holds the date and time settings group and its field view models. Each format choice writes its
 * selection into the static SystemDateTime class when its index changes. The date field copies
 * SystemDateTime.CurrentDate each time TimeUpdatedRegularly fires. DateTimeViewModel starts the
 * timer and builds the five fields in a fixed order. InitilizeDateTime later fills the time zone
 * list and initializes SystemDateTime.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.SystemServices.SpecificSettings;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DateTime
{
    public class DateFormatChoicesViewModel:Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel
    {
        public DateFormatChoicesViewModel(string name)
            : base(name)
        {

        }

        protected override void OnIndexChanged()
        {
            // The base handler runs first, and then the chosen pattern is published. For example,
            // with Values ["yyyy-MM-dd", "MM-dd-yyyy"] and Index 0 the current format becomes
            // "yyyy-MM-dd". A null Values list or an Index at or past the end falls back to
            // "MM-dd-yyyy".
            base.OnIndexChanged();
            SystemDateTime.CurrentDateFormat = ((Values!=null && Index < Values.Count)? Values[Index]:"MM-dd-yyyy");
        }
    }

    public class DateStringViewModel : SingleStringViewModel
    {
        public DateStringViewModel(string name, int maxLength = 10)
            : base(name, maxLength)
        {
            // Each time the static event fires, the handler replaces Value with
            // SystemDateTime.CurrentDate, so a typed edit lasts only until the next update.
            SystemDateTime.TimeUpdatedRegularly += OnCurrentDateChanged;
        }

        void OnCurrentDateChanged(object sender, EventArgs e)
        {
            Value = SystemDateTime.CurrentDate;
        }
    }

    public class DateTimeViewModel : GroupViewModel
	{
		/// <summary>
		/// 时间次序选项 12小时 和 24小时
		/// </summary>
		public const string ParameterKeyTimeFormat = "Timeformat";

		/// <summary>
		/// 日期次序的选项，年月日的次序不同选择
		/// </summary>
		public const string ParameterKeyDateFormat = "Dateformat";

		/// <summary>
		/// 日期【格式】内容应该是显示的日期
		/// </summary>
		public const string ParameterKeyDate = "Date";

		/// <summary>
		/// 时间【格式】内容应该是显示的时间
		/// </summary>
		public const string ParameterKeyTime = "Time";

		/// <summary>
		/// 时区的选项
		/// </summary>
		public const string ParameterKeyTimezone = "Timezone";

		private readonly TimeFormatChoicesViewModel _timeFormatChoicesViewModel;

		private readonly DateFormatChoicesViewModel _dateFormatChoicesViewModel;

		private readonly DateStringViewModel _dateStringViewModel;

		private TimeZoneChoicesViewModel _timeZoneChoicesViewModel;

		private readonly TimeStringViewModel _timeStringViewModel;

		public string DateFormat { get; set; }


		public DateTimeViewModel(string name)
			: base(name)
		{
			// The timer is started before the date field is created and subscribes to its event.
			SystemDateTime.InitialTimer();
            // A new list replaces Parameters, so the group holds the five fields added below in
            // this order: time format, date format, date, time zone, time.
            Parameters = new Infrastructure.Collections.NamedList<NamedViewModelBase>(null, 4);
			_timeFormatChoicesViewModel = new TimeFormatChoicesViewModel(ParameterKeyTimeFormat);
			Parameters.Add(_timeFormatChoicesViewModel);
			_dateFormatChoicesViewModel = new DateFormatChoicesViewModel(ParameterKeyDateFormat);
			Parameters.Add(_dateFormatChoicesViewModel);
			_dateStringViewModel = new DateStringViewModel(ParameterKeyDate);
			Parameters.Add(_dateStringViewModel);
			_timeZoneChoicesViewModel = new TimeZoneChoicesViewModel(ParameterKeyTimezone);
			Parameters.Add(_timeZoneChoicesViewModel);
			// The time field allows 8 characters, enough for "02:05 PM" from the "hh:mm tt"
			// pattern. The date field keeps the default of 10, the length of a "MM-dd-yyyy" value.
			_timeStringViewModel = new TimeStringViewModel(ParameterKeyTime, 8);
			Parameters.Add(_timeStringViewModel);
		}

		public void InitilizeDateTime()
		{
			// The time zone options are filled before SystemDateTime.InitialDateTime runs.
			_timeZoneChoicesViewModel.UpdateValues();
			SystemDateTime.InitialDateTime();
		}
	}

	public class TimeFormatChoicesViewModel : ChoicesViewModel
	{
		public TimeFormatChoicesViewModel(string name):base(name)
		{
 
		}

		public override void UpdateValues(params string[] displayValues)
		{
			// For the name "Timeformat", which DateTimeViewModel uses, displayValues is ignored
			// and the list is always "12Hours" then "24Hours". Any other name passes displayValues
			// through. String.Compare here is case- and culture-sensitive, so "timeformat" would
			// take the other branch.
			if (string.Compare(Name, "Timeformat") == 0)
			{
				var values = new[]{"12Hours","24Hours"};
				base.UpdateValues(values);
			}
			else
				base.UpdateValues(displayValues);
		}

		protected override void OnIndexChanged()
		{
			base.OnIndexChanged();
			// Index must point into Values. "12Hours" gives "hh:mm tt", so 14:05 shows as "02:05
			// PM". Any other value, such as "24Hours", gives "HH:mm", shown as "14:05".
			SystemDateTime.CurrentTimeFormat = ((string.Compare(Values[Index], "12Hours") == 0) ? "hh:mm tt" : "HH:mm");

		}
	}
}
