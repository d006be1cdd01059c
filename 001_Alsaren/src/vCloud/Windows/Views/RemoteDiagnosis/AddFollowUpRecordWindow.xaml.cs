/*
 * Shows a modal form for entering a follow-up record and submits it through the view model found
 * in the DataContext. The submit handler refuses to run the view model's command while the phone
 * number, general situation or clinical manifestation box is empty. When the phone box loses
 * focus, its text is checked against a mobile-number pattern, and any non-matching text is
 * cleared. Empty phone text passes that check and is caught only at submit.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;
using vCloud.Windows.Views.Controls;
using System.Text.RegularExpressions;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// AddFollowUpRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddFollowUpRecordWindow : ModalWindow
    {
        public AddFollowUpRecordWindow()
            : base(true)
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as AddFollowUpRecordViewModel;
            // Checks all three required boxes before anything reaches the view model, shows one
            // shared translated message for any empty box, and keeps the window open.
            if (PhoneNumber.Text ==  "" || GeneralSituationText.Text == "" || ClinicalManifestationText.Text == "" || ClinicalManifestationText.Text == null ||
                GeneralSituationText.Text == null || PhoneNumber.Text == null)
            {
                MessageBox.Show(TranslateHelper.Translate("FollowUpRecordCannotBeNull"));
                return;
            }

            // Closes only after the submit command has been run.
            vm.SubmitBtn.Execute(null);
            Close();
        }

        private void PhoneNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            var str = PhoneNumber.Text;
            // Accepts an optional leading 0, then one of the listed three-digit prefixes, then
            // exactly eight digits. For example, "13812345678" matches, while "1234" fails and is
            // cleared.
            var number = @"^0?(13[0-9]|14[5-9]|15[012356789]|166|17[0-8]|18[0-9]|19[89])[0-9]{8}$";
            var res = Regex.IsMatch(str, number);

            // Leaves empty text alone, so the field can be left blank until submit.
            if (!res && str !="")
            {
               MessageBox.Show(TranslateHelper.Translate("PhoneNumberIsInvalid"));
               PhoneNumber.Text = "";
            }

        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
