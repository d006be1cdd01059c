/*
 * A two-box gestational-age editor that converts between one total day count (GAInDays) and what
 * is typed into a week box and a day box. Changes to GAUnit or GAInDays rewrite the boxes while a
 * ProcessingBreaker is paused, so the TextChanged handlers store that text without reporting it.
 * User edits go through PreviewTextInput filters, then TextChanged, which recomputes weeks*7+days
 * and either sends the total to UpdateGACommand or restores the last accepted text. The breaker
 * and the two previous-text fields are shared by all of these handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public partial class GAInputControl
    {
        public static readonly DependencyProperty GAInDaysProperty =
            DependencyProperty.Register("GAInDays", typeof (int), typeof (GAInputControl),
                                        new FrameworkPropertyMetadata(-1, OnGAInDaysPropertyChanged));

        public static readonly DependencyProperty GAUnitProperty =
            DependencyProperty.Register("GAUnit", typeof (Unit), typeof (GAInputControl),
                                        new FrameworkPropertyMetadata(Unit.day, OnGAUnitPropertyChanged));

        /// <summary>
        /// Executed with the new total in days (an int) after each user edit that keeps the total
        /// within PatientUtilities.MaxGA.
        /// </summary>
        public static readonly DependencyProperty UpdateGACommandProperty =
            DependencyProperty.Register("UpdateGACommand", typeof (ICommand), typeof (GAInputControl),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Paused only while code writes the boxes, so the TextChanged handlers can tell code
        /// writes from user edits.
        /// </summary>
        private readonly ProcessingBreaker _uploadGaBreaker;
        /// <summary>
        /// Last accepted text of the week box, restored when an edit pushes the total over MaxGA.
        /// </summary>
        private string _prevWeek = string.Empty;
        /// <summary>
        /// Last accepted text of the day box, used in the same way as _prevWeek.
        /// </summary>
        private string _prevDay = string.Empty;

        public ICommand UpdateGACommand
        {
            get { return (ICommand) GetValue(UpdateGACommandProperty); }
            set { SetValue(UpdateGACommandProperty, value); }
        }

        public int GAInDays
        {
            get { return (int) GetValue(GAInDaysProperty); }
            set { SetValue(GAInDaysProperty, value); }
        }

        public Unit GAUnit
        {
            get { return (Unit) GetValue(GAUnitProperty); }
            set { SetValue(GAUnitProperty, value); }
        }

        public GAInputControl()
        {
            InitializeComponent();
            _uploadGaBreaker = new ProcessingBreaker();

            OnGAUnitChanged();
            OnGAInDaysChanged();
        }

        private static void OnGAUnitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = d as GAInputControl;
            if (o != null)
            {
                o.OnGAUnitChanged();
            }
        }

        private static void OnGAInDaysPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = d as GAInputControl;
            if (o != null)
            {
                o.OnGAInDaysChanged();
            }
        }

        /// <summary>
        /// Day mode collapses the week column to zero width and allows up to three day digits. The
        /// week modes allow two week digits and one day digit. Unit.week is treated exactly like
        /// WeekAndDay.
        /// </summary>
        private void OnGAUnitChanged()
        {
            switch (GAUnit)
            {
                case Unit.day:
                    weeks.Visibility = Visibility.Hidden;
                    weekUnit.Visibility = Visibility.Hidden;

                    column1.Width = new GridLength(0, GridUnitType.Pixel);
                    weeks.MaxLength = 0;
                    days.MaxLength = 3;
                    break;
                case Unit.week_day:
                case Unit.week:
                    weeks.Visibility = Visibility.Visible;
                    weekUnit.Visibility = Visibility.Visible;

                    column1.Width = new GridLength(1, GridUnitType.Star);
                    weeks.MaxLength = 2;
                    days.MaxLength = 1;
                    break;
                default:
                    break;
            }

            // The boxes still show the split for the old unit, so the current total is written
            // again using the new layout.
            OnGAInDaysChanged();
        }

        private void OnGAInDaysChanged()
        {
            // Both text assignments below raise TextChanged; while paused, those handlers accept
            // and store the text but do not execute UpdateGACommand.
            using (_uploadGaBreaker.PauseProcessing())
            {
                string weekString = string.Empty;
                string dayString = string.Empty;

                // If PatientUtilities.IsValidGA rejects the value, both strings stay empty, so
                // both boxes are cleared.
                if (PatientUtilities.IsValidGA(GAInDays))
                {
                    switch (GAUnit)
                    {
                        case Unit.day:
                            weekString = string.Empty;
                            dayString = string.Format("{0}", GAInDays);
                            break;
                        case Unit.week_day:
                        case Unit.week:
                            // Example: 87 days gives week 12 and day 3; 14 days gives week 2 and
                            // day 0.
                            int week = GAInDays / 7;
                            int day = GAInDays % 7;
                            if (day >= 7)
                            {
                                day -= 7;
                                week++;
                            }
                            // Zero parts are left blank rather than written as "0", so 14 days
                            // shows "2" weeks and an empty day box.
                            weekString = week > 0 ? string.Format("{0}", week) : string.Empty;
                            dayString = day > 0 ? string.Format("{0}", day) : string.Empty;
                            break;
                        default:
                            break;
                    }
                }
                
                days.Text = dayString;
                weeks.Text = weekString;
            }
        }

        private void Weeks_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed input that contains a non-digit character, so only digits reach
            // the week box.
            if (!IsDigit(e.Text))
            {
                e.Handled = true;
            }
        }

        private void Days_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsDigit(e.Text))
            {
                e.Handled = true;
                return;
            }

            int day;
            if (!string.IsNullOrEmpty(e.Text) && int.TryParse(e.Text, out day))
            {
                // Only the newly typed text is checked here, not the box's whole content; the
                // combined total is checked later in Days_OnTextChanged.
                switch (GAUnit)
                {
                    case Unit.day:
                        if (day > PatientUtilities.MaxGA)
                        {
                            e.Handled = true;
                        }
                        break;
                    case Unit.week_day:
                    case Unit.week:
                        // In the week modes the day box holds one digit, so digits 7 to 9 are
                        // refused and the box stays within 0 to 6.
                        if (day > 6)
                        {
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        private void Weeks_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            int gaInDays;
            bool isValidGA = IsValidGA(out gaInDays);
            // While paused, text written by OnGAInDaysChanged is accepted without validation so
            // that _prevWeek tracks it.
            if (isValidGA || _uploadGaBreaker.Paused)
            {
                _prevWeek = weeks.Text;

                if (UpdateGACommand != null && !_uploadGaBreaker.Paused)
                {
                    UpdateGACommand.Execute(gaInDays);
                }
            }
            else
            {
                // Moves the caret back by the number of characters the edit added. Example:
                // previous "4", now "45" with the caret at 2, gives 2 - (2 - 1) = 1. The result is
                // clamped at 0.
                var cursor = weeks.SelectionStart - (weeks.Text.Length - _prevWeek.Length);
                cursor = cursor < 0 ? 0 : cursor;
                // Assigning the old text raises TextChanged again, which runs this handler a
                // second time.
                weeks.Text = _prevWeek;
                weeks.SelectionStart = cursor;
            }
        }

        private void Days_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            int gaInDays;
            bool isValidGA = IsValidGA(out gaInDays);
            // Same accept-or-restore logic as Weeks_OnTextChanged, applied to the day box and
            // _prevDay.
            if (isValidGA || _uploadGaBreaker.Paused)
            {
                _prevDay = days.Text;

                if (UpdateGACommand != null && !_uploadGaBreaker.Paused)
                {
                    UpdateGACommand.Execute(gaInDays);
                }
            }
            else
            {
                var cursor = days.SelectionStart - (days.Text.Length - _prevDay.Length);
                days.Text = _prevDay;
                cursor = cursor < 0 ? 0 : cursor;
                days.SelectionStart = cursor;
            }
        }

        private bool IsDigit(string text)
        {
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads both boxes as they are now. An empty or unparsable box counts as 0, so in day mode
        /// the hidden, empty week box adds nothing.
        /// </summary>
        private bool IsValidGA(out int gaInDays)
        {
            int week = 0;
            int day = 0;
            
            if (string.IsNullOrEmpty(weeks.Text) || !int.TryParse(weeks.Text, out week))
            {
                week = 0;
            }

            if (string.IsNullOrEmpty(days.Text) || !int.TryParse(days.Text, out day))
            {
                day = 0;
            }

            // Example: weeks "12" and days "3" give 12*7 + 3 = 87; the check is only against the
            // upper limit MaxGA.
            gaInDays = week*7 + day;
            
            return gaInDays <= PatientUtilities.MaxGA;
        }
    }
}
