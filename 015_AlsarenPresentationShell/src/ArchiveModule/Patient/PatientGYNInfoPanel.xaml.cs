/*
 * Code-behind for the GYN info panel that checks the LMP date chosen in a date picker before
 * writing it to the bound PatientGYNInfo. When the calendar closes, the selected date is validated
 * against the exam date and a valid date is stored in UTC. A rejected or missing date makes the
 * picker re-read its text from the binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    /// <summary>
    /// Interaction logic for PatientGYNInfoPanel.xaml
    /// </summary>
    public partial class PatientGYNInfoPanel : UserControl
    {
        public PatientGYNInfoPanel()
        {
            InitializeComponent();
        }

        private void TxtLMP_OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            UpdateLMPBBT(txtLMP, UpdateLMP);
        }

        private void UpdateLMP(PatientGYNInfo patientGynInfo, DateTime utcLMP)
        {
            patientGynInfo.LMP = utcLMP;
        }

        /// <summary>
        /// Takes the setter as a delegate so the same validate-or-revert logic can serve any date
        /// picker bound to a PatientGYNInfo.
        /// </summary>
        private void UpdateLMPBBT(DatePicker datePicker, Action<PatientGYNInfo, DateTime> setValueAction)
        {
            PatientGYNInfo patientGynInfo = datePicker.DataContext as PatientGYNInfo;
            if (patientGynInfo != null && datePicker.SelectedDate.HasValue)
            {
                DateTime selectedDate = datePicker.SelectedDate.Value.ToUniversalTime();
                // Validation compares the exam date converted to local time with the picker's
                // value as selected, while the UTC copy is what gets stored.
                if (PatientUtilities.ValidateLMPorBBT(patientGynInfo.ExamDate.ToLocalTime(), datePicker.SelectedDate.Value))
                {
                    setValueAction(patientGynInfo, selectedDate);
                    return;
                }
            }
            // Reached when the context is not a PatientGYNInfo, no date is selected, or validation
            // fails. UpdateTarget replaces the shown text with the bound source value.
            var bindingExpression = datePicker.GetBindingExpression(DatePicker.TextProperty);
            if (bindingExpression != null)
                bindingExpression.UpdateTarget();
        }
    }
}
