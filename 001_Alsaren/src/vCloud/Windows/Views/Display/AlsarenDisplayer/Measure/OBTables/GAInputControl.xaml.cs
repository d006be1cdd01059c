/*
 * An input control for a whole-day count shown either as weeks plus days or as days alone, chosen
 * by GAUnit. When GAInDays or GAUnit changes, the day count is split into the weeks and days text
 * boxes. When the user edits a box, the boxes are combined back into days; if that total fits
 * PatientUtilities.MaxGA, UpdateGACommand runs with it, otherwise the box reverts to its last
 * accepted text. A ProcessingBreaker is paused while the control writes the boxes itself, so its
 * own updates accept the text without firing the command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.ExamInfoModule;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    /// <summary>
    ///     Interaction logic for GAInputControl.xaml
    /// </summary>
    public partial class GAInputControl : UserControl
    {
        /// <summary>
        /// Defaults to -1; if PatientUtilities.IsValidGA rejects the value, both boxes are shown
        /// empty.
        /// </summary>
        public static readonly DependencyProperty GAInDaysProperty =
            DependencyProperty.Register(nameof(GAInDays), typeof(int), typeof(GAInputControl),
                new FrameworkPropertyMetadata(-1, OnGAInDaysPropertyChanged));

        public static readonly DependencyProperty GAUnitProperty =
            DependencyProperty.Register(nameof(GAUnit), typeof(Unit), typeof(GAInputControl),
                new FrameworkPropertyMetadata(Unit.day, OnGAUnitPropertyChanged));

        public static readonly DependencyProperty UpdateGACommandProperty =
            DependencyProperty.Register(nameof(UpdateGACommand), typeof(ICommand), typeof(GAInputControl));

        /// <summary>
        /// Paused around programmatic text writes; the text-changed handlers read Paused to tell
        /// those writes from user typing.
        /// </summary>
        private readonly ProcessingBreaker _uploadGaBreaker;

        public ICommand UpdateGACommand
        {
            get => (ICommand)GetValue(UpdateGACommandProperty);
            set => SetValue(UpdateGACommandProperty, value);
        }

        public int GAInDays
        {
            get => (int)GetValue(GAInDaysProperty);
            set => SetValue(GAInDaysProperty, value);
        }

        public Unit GAUnit
        {
            get => (Unit)GetValue(GAUnitProperty);
            set => SetValue(GAUnitProperty, value);
        }

        /// <summary>
        /// Last accepted text of each box, restored when an edit would push the total past the
        /// maximum.
        /// </summary>
        private string _prevWeek = string.Empty;
        private string _prevDay = string.Empty;

        public GAInputControl()
        {
            InitializeComponent();
            _uploadGaBreaker = new ProcessingBreaker();
            // The unit layout is applied first and then re-renders the days; the call after it
            // renders them once more.
            OnGAUnitChanged();
            OnGAInDaysChanged();
        }

        private static void OnGAUnitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GAInputControl gaInputControl) gaInputControl.OnGAUnitChanged();
        }

        private static void OnGAInDaysPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GAInputControl gaInputControl) gaInputControl.OnGAInDaysChanged();
        }

        private void OnGAUnitChanged()
        {
            // Day mode hides the weeks box and its column and lets days take up to three digits;
            // week mode shows weeks with two digits and limits days to one digit.
            switch (GAUnit)
            {
                case Unit.day:
                    weeks.Visibility = Visibility.Collapsed;
                    weekUnit.Visibility = Visibility.Collapsed;
                    column1.Width = new GridLength(0, GridUnitType.Pixel);
                    weeks.MaxLength = 0;
                    days.MaxLength = 3;
                    break;
                case Unit.week:
                default:
                    weeks.Visibility = Visibility.Visible;
                    weekUnit.Visibility = Visibility.Visible;
                    column1.Width = new GridLength(1, GridUnitType.Star);
                    weeks.MaxLength = 2;
                    days.MaxLength = 1;
                    break;
            }

            // The split between boxes depends on the unit, so the current value is shown again in
            // the new layout.
            OnGAInDaysChanged();
        }

        private void OnGAInDaysChanged()
        {
            // While this using block is open, the text-changed handlers keep the new text but do
            // not execute UpdateGACommand.
            using (_uploadGaBreaker.PauseProcessing())
            {
                var week = string.Empty;
                var day = string.Empty;
                if (PatientUtilities.IsValidGA(GAInDays))
                    switch (GAUnit)
                    {
                        case Unit.day:
                            week = string.Empty;
                            day = $"{GAInDays}";
                            break;
                        case Unit.week:
                        default:
                            // In week mode 45 days becomes 6 weeks and 3 days.
                            int w = GAInDays / 7;
                            int d = GAInDays % 7;
                            if (d >= 7)
                            {
                                d -= 7;
                                w++;
                            }

                            // A zero part is left blank, so 42 days shows "6" in weeks and an
                            // empty days box.
                            week = w > 0 ? $"{w}" : string.Empty;
                            day = d > 0 ? $"{d}" : string.Empty;
                            break;
                    }

                days.Text = day;
                weeks.Text = week;
            }
        }

        private void Weeks_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsDigit(e.Text)) e.Handled = true;
        }

        private void Days_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsDigit(e.Text))
            {
                e.Handled = true;
                return;
            }

            // Only the typed text is checked, not the resulting box value: in week mode a single
            // digit above 6 is blocked, and in day mode text above PatientUtilities.MaxGA.
            if (!string.IsNullOrEmpty(e.Text) && int.TryParse(e.Text, out var d))
                switch (GAUnit)
                    {
                        case Unit.day:
                            if (d > PatientUtilities.MaxGA)
                                e.Handled = true;
                            break;
                        case Unit.week:
                        default:
                            if (d > 6)
                                e.Handled = true;
                            break;
                    }
        }

        private void Weeks_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text is accepted if the combined total is within range, or if the control itself is
            // writing it; only user edits execute the command.
            if (IsValidGA(out var gaInDays) || _uploadGaBreaker.Paused)
            {
                _prevWeek = weeks.Text;
                if (UpdateGACommand != null && !_uploadGaBreaker.Paused)
                    UpdateGACommand.Execute(gaInDays);
            }
            else
            {
                // Moves the caret back by the number of characters the rejected edit added; with
                // prior text "12" and edited text "123" with the caret at 3, the caret goes to 2,
                // clamped at 0.
                var position = weeks.SelectionStart - (weeks.Text.Length - _prevWeek.Length);
                if (position < 0) position = 0;
                weeks.Text = _prevWeek;
                weeks.SelectionStart = position;
            }
        }

        private void Days_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsValidGA(out var gaInDays) || _uploadGaBreaker.Paused)
            {
                _prevDay = days.Text;
                if (UpdateGACommand != null && !_uploadGaBreaker.Paused)
                    UpdateGACommand.Execute(gaInDays);
            }
            else
            {
                // Same caret restore as for weeks: shift back by the added length, never below 0.
                var position = days.SelectionStart - (days.Text.Length - _prevDay.Length);
                days.Text = _prevDay;
                if (position < 0) position = 0;
                days.SelectionStart = position;
            }
        }

        private bool IsDigit(string text)
        {
            // Returns true for empty text, since All on no characters is true.
            return text.All(char.IsDigit);
        }

        private bool IsValidGA(out int gaInDays)
        {
            int week;
            int day;
            // An empty or unparsable box counts as 0, so a blank weeks box with days "5" gives 5.
            if (string.IsNullOrEmpty(weeks.Text) || !int.TryParse(weeks.Text, out week))
                week = 0;
            if (string.IsNullOrEmpty(days.Text) || !int.TryParse(days.Text, out day))
                day = 0;
            gaInDays = week * 7 + day;
            // Only the upper bound is checked here; the result is returned even when false.
            return gaInDays <= PatientUtilities.MaxGA;
        }
    }
}
