/*
 * Modal window for adding a consultation appointment: the constructor sets Header as the caption
 * element. A preview key handler caps the inspection-item combo box text at 20 characters. After
 * the first render, focus ends on SubmitButton.
 */
using System.Windows;
using System.Windows.Input;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// AddConsultationAppointment.xaml 的交互逻辑
    /// </summary>
    public partial class AddConsultationAppointment : ModalWindow
    {
        public AddConsultationAppointment() : base(true)
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
            ContentRendered += OnContentRendered;
        }
        #region PreviewKeyDown
        private void AutoFilteredComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // At 20 or more characters, every key except Delete and Backspace is swallowed,
            // including arrows and Tab. A 20-character text plus one more typed letter is refused.
            if (this.cmbInspectionItem.Text != null && this.cmbInspectionItem.Text.Length >= 20
                && e.Key != Key.Delete && e.Key != Key.Back)
            {
                e.Handled = true;
            }
        }
        #endregion

        private void OnContentRendered(object sender, System.EventArgs e)
        {
            this.cmbInspectionItem.Focus();
            SubmitButton.Focus();
        }
    }
}
