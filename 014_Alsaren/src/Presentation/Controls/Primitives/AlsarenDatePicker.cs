/*
 * Extends DatePicker with navigation commands and year and decade lists that a template can show
 * beside the drop-down Calendar. The template's popup child becomes the Calendar. Assigning it
 * hooks its date and mode events and obtains its non-public MoveDisplayTo method through
 * reflection. Previous, Next and Reset move the display through that method, then adjust the
 * selected date to the newly displayed month. Each display change, mode change or range setting
 * refills YearItems or DecadeItems in place. On losing keyboard focus, the typed text is parsed in
 * a digits-only layout chosen by DateFormat.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alsaren.Infrastructure.Commands;
using Calendar = System.Windows.Controls.Calendar;
using Alsaren.Modules.SoftKeyboardModule;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class AlsarenDatePicker : DatePicker
    {
        /// <summary>
        /// Set only through the Calendar property, which keeps the event subscriptions and the
        /// reflected method in step with it.
        /// </summary>
        private Calendar _calendar;
        /// <summary>
        /// Null when there is no Calendar or the method was not found; MoveDisplayTo then does
        /// nothing, so Previous, Next and Reset have no effect on the display.
        /// </summary>
        private MethodInfo _moveDisplayInfoMethod;

        /// <summary>
        /// Number of years before the display year in YearItems; the sign is dropped with Math.Abs,
        /// so -2 and 2 behave the same.
        /// </summary>
        public static readonly DependencyProperty YearRangePreProperty = DependencyProperty.Register("YearRangePre",
            typeof(int), typeof(AlsarenDatePicker), new PropertyMetadata(0, OnYearsRangePropertyValueChanged));

        public static readonly DependencyProperty YearRangeNextProperty = DependencyProperty.Register("YearRangeNext",
            typeof(int), typeof(AlsarenDatePicker), new PropertyMetadata(0, OnYearsRangePropertyValueChanged));

        /// <summary>
        /// Defaults to 1, matching 1 + 0 + 0 for the default ranges.
        /// </summary>
        public static readonly DependencyPropertyKey YearsCountPropertyKey = DependencyProperty.RegisterReadOnly("YearsCount",
            typeof(int), typeof(AlsarenDatePicker), new PropertyMetadata(1));

        public static readonly DependencyProperty YearsCountProperty = YearsCountPropertyKey.DependencyProperty;

        /// <summary>
        /// The default collection in the metadata would be shared by every picker, so the
        /// constructor gives each instance its own.
        /// </summary>
        public static readonly DependencyPropertyKey YearItemsPropertyKey = DependencyProperty.RegisterReadOnly("YearItems",
            typeof(ObservableCollection<YearVm>), typeof(AlsarenDatePicker), new PropertyMetadata(new ObservableCollection<YearVm>()));

        public static readonly DependencyProperty YearItemsProperty = YearItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// The default of 7 decades also matches GetDecades' own default argument.
        /// </summary>
        public static readonly DependencyProperty DecadesCountProperty = DependencyProperty.Register("DecadesCount",
            typeof(int), typeof(AlsarenDatePicker), new FrameworkPropertyMetadata(7, OnDecadesCountPropertyValueChanged));

        public static readonly DependencyPropertyKey DecadeItemsPropertyKey = DependencyProperty.RegisterReadOnly("DecadeItems",
            typeof(ObservableCollection<DecadeVm>), typeof(AlsarenDatePicker), new PropertyMetadata(new ObservableCollection<DecadeVm>()));

        public static readonly DependencyProperty DecadeItemsProperty = DecadeItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Defaults to Decade. The value is pushed onto the Calendar only in OnCalendarOpened, not
        /// when it changes.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty = Calendar.DisplayModeProperty.AddOwner(typeof(AlsarenDatePicker),
            new FrameworkPropertyMetadata(CalendarMode.Decade, OnDisplayModePropertyValueChanged));

        public static readonly DependencyProperty HeaderProperty =
            HeaderedContentControl.HeaderProperty.AddOwner(typeof(AlsarenDatePicker));

        public static readonly DependencyProperty HeaderTemplateProperty =
            HeaderedContentControl.HeaderTemplateProperty.AddOwner(typeof(AlsarenDatePicker));

        /// <summary>
        /// OnLostKeyboardFocus recognises only "MM-dd-yyyy", "yyyy-MM-dd" and "dd-MM-yyyy"; any
        /// other value parses as month, day, year.
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty =
            DependencyProperty.Register("DateFormat", typeof(string), typeof(AlsarenDatePicker), new FrameworkPropertyMetadata(string.Empty, null));

        public int YearRangePre
        {
            get { return (int)GetValue(YearRangePreProperty); }
            set { SetValue(YearRangePreProperty, value); }
        }

        public int YearRangeNext
        {
            get { return (int)GetValue(YearRangeNextProperty); }
            set { SetValue(YearRangeNextProperty, value); }
        }

        public ICommand Previous { get; private set; }

        public ICommand Next { get; private set; }

        public ICommand Today { get; private set; }

        public ICommand Reset { get; private set; }

        public ICommand SetDisplayMode { get; private set; }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public CalendarMode DisplayMode
        {
            get { return (CalendarMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        [ReadOnly(true), Browsable(false)] public int YearsCount
        {
            get { return (int)GetValue(YearsCountProperty); }
            private set { SetValue(YearsCountPropertyKey, value); }
        }

        public int DecadesCount
        {
            get { return (int)GetValue(DecadesCountProperty); }
            set { SetValue(DecadesCountProperty, value); }
        }

        public string DateFormat
        {
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        [ReadOnly(true), Browsable(false)] public ObservableCollection<DecadeVm> DecadeItems
        {
            get { return (ObservableCollection<DecadeVm>)GetValue(DecadeItemsProperty); }
            private set { SetValue(DecadeItemsPropertyKey, value); }
        }

        [ReadOnly(true), Browsable(false)] public ObservableCollection<YearVm> YearItems
        {
            get { return (ObservableCollection<YearVm>)GetValue(YearItemsProperty); }
            private set { SetValue(YearItemsPropertyKey, value); }
        }

        /// <summary>
        /// Swapping calendars first unhooks the old one's events, then hooks the new one's, and
        /// ends with a refresh of the year and decade lists. That refresh does nothing when the new
        /// value is null.
        /// </summary>
        public Calendar Calendar
        {
            get { return _calendar; }
            private set
            {
                if (!Equals(_calendar, value))
                {
                    if (_calendar != null)
                    {
                        _calendar.DisplayDateChanged -= OnDispalyDateChanged;
                        _calendar.DisplayModeChanged -= OnCalenderDisplayModeChanged;
                        // Cleared with the old calendar so the reflected method is never invoked
                        // on a calendar it was not fetched for.
                        _moveDisplayInfoMethod = null;
                    }
                    _calendar = value;
                    if (_calendar != null)
                    {
                        _calendar.DisplayDateChanged += OnDispalyDateChanged;
                        _calendar.DisplayModeChanged += OnCalenderDisplayModeChanged;
                        Type calendarType = typeof(Calendar);
                        // MoveDisplayTo is not public on Calendar, so NonPublic is needed in the
                        // binding flags.
                        _moveDisplayInfoMethod = calendarType.GetMethod("MoveDisplayTo", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    }
                    OnDispalyDateChanged(this, null);
                }
            }
        }

        public AlsarenDatePicker()
        {
            Previous = new ButtonCommand("Previous", OnPreviousCommandExecuted);
            Next = new ButtonCommand("Next", OnNextCommandExecuted);
            Today = new ButtonCommand("Today", OnToTodayCommandExecuted);
            Reset = new ButtonCommand("Reset", OnResetCommandExecuted);
            SetDisplayMode = new ButtonCommand("DisplayMode", OnDisplayModeCommandExecuted);
            // Replaces the shared metadata defaults with per-instance collections before any list
            // is filled.
            YearItems = new ObservableCollection<YearVm>();
            DecadeItems = new ObservableCollection<DecadeVm>();
        }

        /// <summary>
        /// Parameters that are not a CalendarMode are ignored.
        /// </summary>
        private void OnDisplayModeCommandExecuted(object obj)
        {
            if (Calendar != null)
            {
                if (obj is CalendarMode)
                {
                    Calendar.DisplayMode = (CalendarMode)obj;
                }
            }
        }

        /// <summary>
        /// MoveDisplayTo also sets a selected date through UpdateSelectedDate, so SelectedDate is
        /// cleared after it, and the drop-down is then closed.
        /// </summary>
        private void OnResetCommandExecuted(object obj)
        {
            if (Calendar != null)
            {
                MoveDisplayTo(DateTime.Now, null);
                Calendar.SelectedDate = null;
                IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Selects the current moment including its time of day; the displayed month is not moved.
        /// </summary>
        private void OnToTodayCommandExecuted(object obj)
        {
            if (Calendar != null)
            {
                Calendar.SelectedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Moves the display back by the step named in the parameter. For example, with
        /// YearRangePre 2 and YearRangeNext 3, MultiYears steps back 6 years, and with 7 decades,
        /// MultiDecade steps back 70 years. Any other parameter is ignored.
        /// </summary>
        private void OnPreviousCommandExecuted(object obj)
        {
            if (Calendar != null)
            {
                var displayDate = Calendar.DisplayDate;

                if (obj is CalendarNavigateEnums)
                {
                    switch ((CalendarNavigateEnums)obj)
                    {
                        case CalendarNavigateEnums.Month:
                            MoveDisplayTo(displayDate.AddMonths(-1), null);
                            break;
                        case CalendarNavigateEnums.Year:
                            MoveDisplayTo(displayDate.AddYears(-1), null);
                            break;
                        case CalendarNavigateEnums.Decade:
                            MoveDisplayTo(displayDate.AddYears(-10), null);
                            break;
                        case CalendarNavigateEnums.MultiYears:
                            MoveDisplayTo(displayDate.AddYears(-YearsCount), null);
                            break;
                        case CalendarNavigateEnums.MultiDecade:
                            MoveDisplayTo(displayDate.AddYears(-10 * DecadesCount), null);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// After navigation, keeps the selected day but moves it into the displayed month, clamped
        /// to that month's length. For example, selecting 31 January and then displaying February
        /// 2023 gives 28 February 2023. With no selection, the display date itself becomes the
        /// selection.
        /// </summary>
        private void UpdateSelectedDate()
        {
            if (Calendar.SelectedDate.HasValue)
            {
                int day = Calendar.SelectedDate.Value.Day;
                int daysInMonth = DisplayDateConverterExtension.GetDaysInMonth(Calendar.DisplayDate.Year, Calendar.DisplayDate.Month);
                day = Math.Min(day, daysInMonth);
                Calendar.SelectedDate = new DateTime(Calendar.DisplayDate.Year, Calendar.DisplayDate.Month, day);
            }
            else
            {
                Calendar.SelectedDate = Calendar.DisplayDate;
            }
        }

        /// <summary>
        /// Mirror of OnPreviousCommandExecuted with positive steps.
        /// </summary>
        private void OnNextCommandExecuted(object obj)
        {
            if (Calendar != null)
            {
                var displayDate = Calendar.DisplayDate;

                if (obj is CalendarNavigateEnums)
                {
                    switch ((CalendarNavigateEnums)obj)
                    {
                        case CalendarNavigateEnums.Month:
                            MoveDisplayTo(displayDate.AddMonths(1), null);
                            break;
                        case CalendarNavigateEnums.Year:
                            MoveDisplayTo(displayDate.AddYears(1), null);
                            break;
                        case CalendarNavigateEnums.Decade:
                            MoveDisplayTo(displayDate.AddYears(10), null);
                            break;
                        case CalendarNavigateEnums.MultiYears:
                            MoveDisplayTo(displayDate.AddYears(YearsCount), null);
                            break;
                        case CalendarNavigateEnums.MultiDecade:
                            MoveDisplayTo(displayDate.AddYears(10 * DecadesCount), null);
                            break;
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Popup popup = GetTemplateChild("PART_Popup") as Popup;
            if (popup != null)
            {
                // A popup child that is not a Calendar yields null, which unhooks any earlier
                // calendar.
                Calendar = popup.Child as Calendar;
            }
        }

        protected override void OnCalendarOpened(RoutedEventArgs e)
        {
            base.OnCalendarOpened(e);
            if (Calendar != null)
            {
                // Pushes this control's DisplayMode onto the Calendar each time it opens, so the
                // popup always starts in that mode.
                Calendar.DisplayMode = DisplayMode;
                UpdateCalendarViews();
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Each focus gain shows the soft keyboard, and each focus loss hides it again after
            // parsing.
            SoftKeyboard.Instance.Show();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            DateTime datetime;
            // Patterns have no separators, so only digit-only text parses. For example, "03152024"
            // with "MM-dd-yyyy" gives 15 March 2024, while "03-15-2024" fails and SelectedDate is
            // left unchanged.
            string format = "MMddyyyy";
            switch (DateFormat)
            {
                case "MM-dd-yyyy":
                    format = "MMddyyyy";
                    break;

                case "yyyy-MM-dd":
                    format = "yyyyMMdd";
                    break;

                case "dd-MM-yyyy":
                    format = "ddMMyyyy";
                    break;
            }

            if (DateTime.TryParseExact(Text, format, CultureInfo.CurrentUICulture, DateTimeStyles.None, out datetime))
            {
                SelectedDate = datetime;
            }
            SoftKeyboard.Instance.Hide(false);
        }

        /// <summary>
        /// These callbacks ignore objects that are not an AlsarenDatePicker.
        /// </summary>
        private static void OnYearsRangePropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlsarenDatePicker calendar = d as AlsarenDatePicker;
            if (calendar != null)
            {
                calendar.OnYearsRangeChanged();
            }
        }

        private static void OnDecadesCountPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlsarenDatePicker calendar = d as AlsarenDatePicker;
            if (calendar != null)
            {
                calendar.OnDecadesCountChanged();
            }
        }

        /// <summary>
        /// The refresh reads the Calendar's current mode, not the new value of this property.
        /// </summary>
        private static void OnDisplayModePropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlsarenDatePicker calendar = d as AlsarenDatePicker;
            if (calendar != null)
            {
                calendar.UpdateCalendarViews();
            }
        }

        private void OnCalenderDisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
            UpdateCalendarViews();
        }

        private void OnDispalyDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            UpdateCalendarViews();
        }

        /// <summary>
        /// Month mode needs no extra list; Year and Decade modes refill their own collections.
        /// </summary>
        private void UpdateCalendarViews()
        {
            if (Calendar != null)
            {
                switch (Calendar.DisplayMode)
                {
                    case CalendarMode.Month:
                        break;

                    case CalendarMode.Year:
                        OnYearsRangeChanged();
                        break;

                    case CalendarMode.Decade:
                        OnDecadesCountChanged();
                        break;
                }
            }
        }

        /// <summary>
        /// Runs for any display mode when the range properties change, but only once a Calendar
        /// exists.
        /// </summary>
        private void OnYearsRangeChanged()
        {
            if (_calendar != null)
            {
                DateTime displayDate = _calendar.DisplayDate;

                if ((YearItems == null))
                {
                    YearItems = new ObservableCollection<YearVm>();
                }

                ObservableCollection<YearVm> years = YearItems;

                int yearsRangePre = Math.Abs(YearRangePre);

                int yearsRangeNext = Math.Abs(YearRangeNext);

                YearsCount = 1 + yearsRangePre + yearsRangeNext;

                // The items are rebuilt only when the count changes; otherwise the existing YearVm
                // objects are reused and only their dates change.
                if (YearsCount != years.Count)
                {
                    years.Clear();
                    for (int i = 0; i < YearsCount; i++)
                    {
                        years.Add(new YearVm());
                    }
                }

                // For example, with display year 2024, YearRangePre 2 and YearRangeNext 3,
                // YearsCount is 6 and the items are 1 January of 2022 through 2027. Each year must
                // stay within DateTime's 1 to 9999 range, or the DateTime constructor throws.
                int year = displayDate.Year - yearsRangePre;

                for (int i = 0; i < YearsCount; i++)
                {
                    years[i].DateTime = new DateTime(year + i, 1, 1);
                }
            }
        }

        private void OnDecadesCountChanged()
        {
            if (_calendar != null)
            {
                DateTime displayDate = _calendar.DisplayDate;

                if ((DecadeItems == null))
                {
                    DecadeItems = new ObservableCollection<DecadeVm>();
                }
                ObservableCollection<DecadeVm> decadeItems = DecadeItems;

                // As with years, DecadeVm objects are recreated only when DecadesCount changes.
                if ((DecadesCount != decadeItems.Count))
                {
                    decadeItems.Clear();
                    for (int i = 0; i < DecadesCount; i++)
                    {
                        decadeItems.Add(new DecadeVm());
                    }
                }

                Tuple<int, int> decades = GetDecades(displayDate.Year, DecadesCount, DecadeVm.DecadeStart);

                for (int i = 0; i < DecadesCount; i++)
                {
                    // Subtracting DecadeStart turns the range start into a round decade. For
                    // example, with decadeStart 1 and a range starting at 1961, seven items get
                    // 1960, 1970, and so on up to 2020.
                    decadeItems[i].Decade = decades.Item1 - DecadeVm.DecadeStart + i * 10;
                }
            }
        }

        /// <summary>
        /// Returns the first and last year of a run of decades that ends with the decade containing
        /// displayYear. Each decade starts at a year ending in decadeStart. For example, with 2024,
        /// 7 and 1: start 2021 and end 2030, and the result is (1961, 2030). For 2020 with the same
        /// arguments, start 2021 is after 2020, so end becomes 2020 and the result is (1951, 2020).
        /// </summary>
        private static Tuple<int, int> GetDecades(int displayYear, int decades = 7, int decadeStart = 1)
        {
            int start;
            int end;
            int startOfCurrentDecade;

            // Clamps the year to DateTime's 1 to 9999 range.
            displayYear = Math.Max(DateTime.MinValue.Year, Math.Min(displayYear, DateTime.MaxValue.Year));
            start = (displayYear / 10) * 10 + decadeStart;
            end = (displayYear / 10) * 10 + decadeStart + 9;

            if (start > displayYear)
            {
                end -= 10;
            }
            // The smallest end that still leaves room for all decades above year decadeStart. For
            // example, displayYear 5 with 7 decades and decadeStart 1 raises end from 10 to 70, so
            // the result starts at 1.
            startOfCurrentDecade = ((decades - 1) * 10) + (9 + decadeStart);
            if (end < startOfCurrentDecade)
            {
                end = startOfCurrentDecade;
            }
            start = end - decades * 10 + 1;
            return new Tuple<int, int>(start, end);
        }

        /// <summary>
        /// Does nothing without a Calendar or the reflected method. Otherwise it optionally
        /// switches mode first, moves the display, then adjusts the selection to the new month.
        /// </summary>
        internal void MoveDisplayTo(DateTime? date, CalendarMode? newDisplayMode = null)
        {
            if (Calendar != null && _moveDisplayInfoMethod != null)
            {
                if (newDisplayMode != null)
                {
                    Calendar.DisplayMode = newDisplayMode.Value;
                }
                _moveDisplayInfoMethod.Invoke(Calendar, new object[] { date });
                UpdateSelectedDate();
            }
        }
    }
}
