/*
 * Modal window that collects a consultation evaluation. Submitting runs the SubmitBtn command of
 * the ConsultationEvaluationViewModel set as DataContext and then closes the window. For the third
 * evaluation type, feedback text is required first. The other two handlers only close the window
 * without submitting.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Threading;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    public partial class ConsultationEvaluationWindow : ModalWindow
    {
        public ConsultationEvaluationWindow()
            : base(true)
        {
            InitializeComponent();
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ConsultationEvaluationViewModel;

            // With index 2 selected, null or empty GeneralSituationText2 shows a translated
            // message and keeps the window open; whitespace-only text passes.
            if (this.EvaluationType.SelectedIndex == 2)

            {
                if (this.GeneralSituationText2.Text == null || this.GeneralSituationText2.Text == "")

                {
                    MessageBox.Show(TranslateHelper.Translate("FeedBackCannotBeNull"));
                    return;

                }

                viewModel.SubmitBtn.Execute(null);
                this.Close();
                return;

            }

            viewModel.SubmitBtn.Execute(null);
            this.Close();

        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }


        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
