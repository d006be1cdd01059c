/*
 * Code-behind for a modal window owned by the main window. When its data context becomes a
 * TrainingServiceAgreementViewModel, the embedded browser is pointed at that view model's Url.
 */
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TrainingServiceAgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingServiceAgreementWindow : ModalWindow
    {
        public TrainingServiceAgreementWindow() : base(true)
        {
            InitializeComponent();

            CaptionElements = new[] {Header};

            Owner = MainWindow.Instance;
        }

        private void ModalWindow_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (e.NewValue is TrainingServiceAgreementViewModel viewModel)
                {
                    // The Uri constructor throws for a null, relative or malformed string. The
                    // source is set only when the data context changes.
                    MyWebBrowser.Source = new System.Uri(viewModel.Url);
                }
            }
        }
    }
}
