/*
 * Code-behind for the report preview window. It subscribes to its PreviewReportPageViewModel when
 * the view model is set and unsubscribes when the window closes. A change of ReportTemplateInfo,
 * or the view model's signal that remote images have completed, rebuilds the XPS-backed fixed
 * document. The rebuild stores the document's path on the view model and shows the document in the
 * DocumentViewer. A print request opens the print page for that stored path.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// Interaction logic for PreviewReportWindow.xaml
    /// </summary>
    public partial class PreviewReportWindow
    {
        public PreviewReportWindow() : base()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            if (DataContext is PreviewReportPageViewModel viewModel)
            {
                // These handlers are removed in OnClosed, against whichever view model is the
                // DataContext at that time.
                viewModel.PrintRequest += OnPrint;
                viewModel.RemoteImagesCompleted += RemoteImagesCompleted;
                viewModel.PropertyChanged += DataContext_PropertyChanged;
            }
        }

        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PreviewReportPageViewModel.ReportTemplateInfo))
            {
                UpdateDocument();
            }
        }

        private void UpdateDocument()
        {
            // Dispatcher.Invoke runs the rebuild on the window's thread and blocks the calling
            // thread until it finishes, so the event handlers can be raised from any thread.
            Dispatcher.Invoke(() =>
            {
                if (DataContext is PreviewReportPageViewModel viewModel)
                {
                    // The name carries a timestamp to the second, so two rebuilds within the same
                    // second produce the same file name.
                    string savedReportFileName = $"temp_{DateTime.Now:yyyyMMddhhmmss}.xps";
                    var genrateDocumentResult = FixedDocumentGenerator.GenerateFixedDocument(viewModel.ReportTemplateInfo, viewModel.ReportViewModel, savedReportFileName);
                    // Item1 is the saved file path, which OnPrint reads later; Item2 is the
                    // document that is displayed.
                    viewModel.PreviewReportFilePath = genrateDocumentResult.Item1;
                    DocumentViewer.Document = genrateDocumentResult.Item2;
                }
            });
        }

        private void OnPrint(object sender, EventArgs e)
        {
            if (!(DataContext is PreviewReportPageViewModel viewModel))
            {
                return;
            }

            // Prints the file produced by the last UpdateDocument; if none has run, whatever path
            // the view model already held is used.
            ShowPrintReportWindow(viewModel.PreviewReportFilePath);
        }

        private void RemoteImagesCompleted(object sender, EventArgs e)
        {
            UpdateDocument();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (!(DataContext is PreviewReportPageViewModel viewModel))
            {
                return;
            }
            viewModel.PrintRequest -= OnPrint;
            viewModel.RemoteImagesCompleted -= RemoteImagesCompleted;
            viewModel.PropertyChanged -= DataContext_PropertyChanged;
        }
    }
}
