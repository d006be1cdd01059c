/*
 * Extends the WPF DatePicker so that wheel input over the picker is swallowed, each selected date
 * is sent to the system date, and opening the calendar hands a named host scroll viewer to a
 * per-control breaker. That breaker instance is shared by the calendar open and close overrides:
 * Break runs in OnCalendarOpened and Reset runs in OnCalendarClosed. An attached Today property
 * sets the displayed month of any DatePicker it is placed on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.SpecificSettings;

namespace Alsaren.Presentation.Shell.SystemSettingModule.Control {
    public class DatePickerEx:DatePicker
    {
        /// <summary>
        /// Registered as an attached property, so Today can be set on any DatePicker in XAML. The
        /// default DateTime.Now is read once, when the metadata is built during type
        /// initialisation, and not each time the value is read.
        /// </summary>
        public static readonly DependencyProperty TodayProperty =DependencyProperty.RegisterAttached("Today", typeof(DateTime), typeof(DatePickerEx), new PropertyMetadata(DateTime.Now, OnTodayPropertyChanged));

        private readonly ScrollViewerScrollableBreaker _scrollViewerScrollableBreaker;

        public DatePickerEx()
        {
            _scrollViewerScrollableBreaker = new ScrollViewerScrollableBreaker();
        }

        public static DateTime GetToday(DependencyObject obj)
        {
            return (DateTime)(obj.GetValue(TodayProperty));
        }

        public static void SetToday(DependencyObject obj, DateTime value)
        {
           obj.SetValue(TodayProperty, value);
        }

        private static void OnTodayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Works for any DatePicker, not only this subclass; any other target is ignored.
            var datePicker = d as DatePicker;
            if (datePicker == null)
            {
                return;
            }

            // Changes only which month the calendar shows; SelectedDate is left as it is.
            datePicker.DisplayDate = GetToday(datePicker);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Marking the event handled before the base call stops it from bubbling to ancestors,
            // so turning the wheel over the picker does not scroll an enclosing container.
            e.Handled = true;
            base.OnMouseWheel(e);
        }
        protected override void OnCalendarClosed(RoutedEventArgs e)
        {
            // Pairs with the Break call made in OnCalendarOpened.
            _scrollViewerScrollableBreaker.Reset();
            base.OnCalendarClosed(e);
        }

        protected override void OnCalendarOpened(RoutedEventArgs e)
        {
            // 操作这个控件的时候，同时操作主界面的滚动条控件上下滚动，取消。
            string scrollViewName = AlsarenComboBox.GetHostScrollViewer(this);
            // The search starts from the visual parent and matches the name held in the attached
            // host scroll viewer property declared on AlsarenComboBox; with no parent or no name,
            // nothing is handed to the breaker.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            if (parent != null && !string.IsNullOrEmpty(scrollViewName))
            {
                var foundScrollViewer = Utility.FindVisualParent<AlsarenScrollViewer>(parent, scrollViewName);

                _scrollViewerScrollableBreaker.Break(foundScrollViewer, null);
            }

            base.OnCalendarOpened(e);
        }
        /// <summary>
        /// 选择系统时间指定日期;
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e) {
            base.OnSelectedDateChanged(e);
            // The displayed Text, not SelectedDate, is what gets passed to the system date change.
            // The result of that attempt is not checked, so CurrentDate listeners are notified in
            // either case.
            SystemDateTime.TryChangedLocalDate(this.Text);
            CurrentDate.Instance.RaiseChanged();
        }

    }
}
