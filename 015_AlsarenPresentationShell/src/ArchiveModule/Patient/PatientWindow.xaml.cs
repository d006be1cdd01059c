/*
 * Supports patient entry. PatientWindow selects the patient ID text when that box gets focus.
 * BoolToTabIndexConverter maps a boolean-like value to tab index 0 or 1. PatientOBInfoPanel keeps
 * the txtEdd, txtLMP and txtBBT date pickers in step with a PatientOBInfo. A picker commits its
 * date, stored as UTC, only when PatientUtilities accepts it against the exam date; otherwise its
 * text is reread from the binding. Closing the txtEdd calendar also derives and commits LMP.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Presentation.Controls.Commons;


namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    /// <summary>
    /// PatientWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PatientWindow : FunctionWindow
    {
        public PatientWindow()
        {
            InitializeComponent();

            SetSlideRoot(root);
        }

        private void OnTextPatientIdGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Queued at Input priority, so SelectAll runs after the focus change has been handled
            // rather than inside it.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Input, new Action<TextBox>(SelectTextBoxText), sender);
        }



        private void SelectTextBoxText(TextBox textBox)
        {
            textBox.SelectAll();
        }
    }

    [MarkupExtensionReturnType(typeof(System.Windows.Data.IValueConverter))]
    public class BoolToTabIndexConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// A shared instance is created by the static constructor and handed out by ProvideValue,
        /// so every XAML use of the extension reuses one converter.
        /// </summary>
        public static BoolToTabIndexConverter Converter { get; private set; }
        static BoolToTabIndexConverter()
        {
            Converter = new BoolToTabIndexConverter();
        }
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToTabIndexConverter());
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True gives tab index 0 and anything else gives 1; for example, the string "true"
            // gives 0, while null or "yes" gives 1.
            return ToBool(value) ? 0 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private bool ToBool(object value)
        {
            bool result = false;
            if (value != null)
            {
                var str = value.ToString();
                // Boolean.TryParse accepts only true or false text, ignoring case; any other text,
                // such as "1", leaves the result false.
                if (string.IsNullOrEmpty(str) || !Boolean.TryParse(str, out result))
                {
                    result = false;
                }
            }
            return result;
        }


    }

    /// <summary>
    /// PatientOBInfoPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PatientOBInfoPanel : UserControl
    {
        /// <summary>
        /// The values 1 through 4, exposed as a public static field so they can be reached without
        /// an instance.
        /// </summary>
        public static readonly Int32[] FetusNumbers = new Int32[]{ 1, 2, 3, 4 };

        public PatientOBInfoPanel()
        {
            InitializeComponent();
        }



        private void TxtEdd_OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            var obInfo = txtEdd.DataContext as PatientOBInfo;

            if (obInfo != null)
            {
                if (txtEdd.SelectedDate != null)
                {
                    // The LMP picker is set from the chosen txtEdd date and then committed through
                    // the same validation as a manual LMP choice.
                    txtLMP.SelectedDate = PatientUtilities.CalculateLMP(txtEdd.SelectedDate);
                    UpdateLMPBBT(txtLMP, UpdateLMP);

                    // After LMP has been handled, txtEdd's text is reread from its binding source.
                    var bindingExpression = txtEdd.GetBindingExpression(DatePicker.TextProperty);
                    if (bindingExpression != null) bindingExpression.UpdateTarget();
                }
            }
        }

        private void TxtLMP_OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            UpdateLMPBBT(txtLMP, UpdateLMP);
        }

        private void txtBBT_OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            UpdateLMPBBT(txtBBT, UpdateBBT);
        }

        private void UpdateBBT(PatientOBInfo patientObInfo, DateTime utcBBT)
        {
            patientObInfo.BBT = utcBBT;
        }

        private void UpdateLMP(PatientOBInfo patientObInfo, DateTime utcLMP)
        {
            patientObInfo.LMP = utcLMP;
        }

        private void UpdateLMPBBT(DatePicker datePicker, Action<PatientOBInfo, DateTime> setValueAction)
        {
            var patientObInfo = datePicker.DataContext as PatientOBInfo;
            if (patientObInfo != null && datePicker.SelectedDate.HasValue)
            {
                var utcTime = datePicker.SelectedDate.Value.ToUniversalTime();

                // The check compares the exam date in local time with the picked local date, while
                // the value that gets stored is the UTC conversion.
                if (PatientUtilities.ValidateLMPorBBT(patientObInfo.ExamDate.ToLocalTime(), datePicker.SelectedDate.Value))
                {
                    setValueAction(patientObInfo, utcTime);
                    return;
                }
            }
            // Reached when there is no PatientOBInfo, no date or a rejected date; rereading the
            // bound text replaces what was picked with the current model value.
            var bindingExpression = datePicker.GetBindingExpression(DatePicker.TextProperty);
            if (bindingExpression != null) bindingExpression.UpdateTarget();
        }
    }

    /// <summary>
    /// PatientURInfoPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PatientURInfoPanel : UserControl
    {
        public PatientURInfoPanel()
        {
            InitializeComponent();
        }
    }
}
