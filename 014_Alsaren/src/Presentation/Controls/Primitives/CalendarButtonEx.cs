/*
 * A Button used as one cell of a calendar page. DateTime is the cell's own date and DisplayDate is
 * the date the picker currently shows. A change to either one recomputes the read-only IsToday,
 * IsInactive and IsSelected flags in Year and Decade modes; Month mode leaves them unchanged. A
 * click asks DatePicker to move its display one level deeper, from decade to year or from year to
 * month.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class CalendarButtonEx : Button
    {
        /// <summary>
        /// DateTime.Now is read once, when the static metadata is created, so the default is the
        /// time the type was initialized.
        /// </summary>
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(CalendarButtonEx),
          new FrameworkPropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnDisplayDatePropertyValueChanged)));

        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("DateTime", typeof(DateTime), typeof(CalendarButtonEx),
          new FrameworkPropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnDateTimePropertyValueChanged)));

        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(CalendarMode), typeof(CalendarButtonEx),
          new PropertyMetadata(CalendarMode.Month));

        /// <summary>
        /// The value is written only through this key by the private setters below. Bindings can
        /// read it but cannot set it.
        /// </summary>
        public static readonly DependencyPropertyKey IsInactivePropertyKey = DependencyProperty.RegisterReadOnly("IsInactive", typeof(bool), typeof(CalendarButtonEx),
          new PropertyMetadata(false));
        public static readonly DependencyProperty IsInactiveProperty = IsInactivePropertyKey.DependencyProperty;

        public static readonly DependencyPropertyKey IsTodayPropertyKey = DependencyProperty.RegisterReadOnly("IsToday", typeof(bool), typeof(CalendarButtonEx),
          new PropertyMetadata(false));
        public static readonly DependencyProperty IsTodayProperty = IsTodayPropertyKey.DependencyProperty;

        public static readonly DependencyPropertyKey IsSelectedPropertyKey = DependencyProperty.RegisterReadOnly("IsSelected", typeof(bool), typeof(CalendarButtonEx),
          new PropertyMetadata(false));
        public static readonly DependencyProperty IsSelectedProperty = IsSelectedPropertyKey.DependencyProperty;


        /// <summary>
        /// When this is left null, clicking only raises the normal Button click and does not
        /// navigate.
        /// </summary>
        public static readonly DependencyProperty DatePickerProperty = DependencyProperty.Register("DatePicker", typeof(AlsarenDatePicker), typeof(CalendarButtonEx),
         new PropertyMetadata(null));

        /// <summary>
        /// The cell reuses TextBlock.Text, with "Date" as the default for this owner.
        /// </summary>
        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(CalendarButtonEx),
            new UIPropertyMetadata("Date"));

        public CalendarButtonEx()
        {
        }

        #region Read only And Read Write Properties
        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsInactive
        {
            get { return (bool)GetValue(IsInactiveProperty); }
            private set { SetValue(IsInactivePropertyKey, value); }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsToday
        {
            get { return (bool)GetValue(IsTodayProperty); }
            private set { SetValue(IsTodayPropertyKey, value); }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            private set { SetValue(IsSelectedPropertyKey, value); }
        }

        public AlsarenDatePicker DatePicker
        {
            get { return (AlsarenDatePicker)GetValue(DatePickerProperty); }
            set { SetValue(DatePickerProperty, value); }
        }

        public CalendarMode DisplayMode
        {
            get { return (CalendarMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }
        #endregion
        #region Events



        private static void OnDisplayDatePropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CalendarButtonEx item = d as CalendarButtonEx;
            if (item != null)
                item.OnUpdated();
        }

        protected override void OnClick()
        {
            // Base runs first, so Click handlers and any Command run before the picker navigates.
            base.OnClick();

            if (DatePicker != null)
            {
                CalendarMode destMode = CalendarMode.Month;
                DateTime dateTime = DisplayDate;
                // In Month mode destMode stays Month and the date stays DisplayDate unchanged.
                switch (DisplayMode)
                {
                    case CalendarMode.Month:
                        break;
                    case CalendarMode.Year:
                        destMode = CalendarMode.Month;
                        // Shifts DisplayDate to the cell's year and month and keeps the day and
                        // time where possible. DisplayDate 2023-05-31 with cell 2024-02 becomes
                        // 2024-05-31 after AddYears(1), then 2024-02-29 after AddMonths(-3),
                        // because AddMonths clamps the day.
                        dateTime = DisplayDate.AddYears(DateTime.Year - DisplayDate.Year).AddMonths(DateTime.Month - DisplayDate.Month);
                        break;
                    case CalendarMode.Decade:
                        destMode = CalendarMode.Year;
                        // Only the year is moved. DisplayDate 2024-02-29 with cell 2023 becomes
                        // 2023-02-28.
                        dateTime = DisplayDate.AddYears(DateTime.Year - DisplayDate.Year);
                        break;
                }

                DatePicker.MoveDisplayTo(dateTime, destMode);
            }

        }

        private static void OnDateTimePropertyValueChanged(DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            CalendarButtonEx item = d as CalendarButtonEx;
            if (item != null)
                item.OnUpdated();
        }

        /// <summary>
        /// Recomputes the state flags from the current DateTime and DisplayDate. It runs only when
        /// one of them changes.
        /// </summary>
        private void OnUpdated()
        {


            switch (DisplayMode)
            {
                case CalendarMode.Month:
                    break;
                case CalendarMode.Year:
                    // The comparison uses local Now at the time of the change and is not refreshed
                    // later.
                    IsToday = (DateTime.Month == System.DateTime.Now.Month && DateTime.Year == System.DateTime.Now.Year);
                    IsInactive = (DateTime.Year != DisplayDate.Year);
                    IsSelected = (DateTime.Month == DisplayDate.Month && DateTime.Year == DisplayDate.Year);
                    break;
                case CalendarMode.Decade:
                    // In Decade mode IsInactive and IsSelected both compare years only, so
                    // IsInactive is always the negation of IsSelected here.
                    IsToday = (DateTime.Year == System.DateTime.Now.Year);
                    IsInactive = (DateTime.Year != DisplayDate.Year);
                    IsSelected = (DateTime.Year == DisplayDate.Year);
                    break;
            }


        }
        #endregion
    }

}
