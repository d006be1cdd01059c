/*
 * Code-behind for a modal payment window owned by the main window, with the header as its caption
 * element; the button opens the PayPal URL from a TrainingPaymentViewModel through Process.Start.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Views.Training
{
    public partial class TrainingPaymentWindow : ModalWindow
    {
        public TrainingPaymentWindow()
            : base()
        {
            InitializeComponent();
            this.CaptionElements = new FrameworkElement[]
                                {
                                    Header,
                                

        };
            this.Owner = MainWindow.Instance;
        }

        private void OpenPaypel_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is TrainingPaymentViewModel vm)
            {
                // Process.Start with a URL asks the shell to open it, normally in the default
                // browser.
                System.Diagnostics.Process.Start(vm.PaypalInfo.Url);
            }
        }
    }
}
