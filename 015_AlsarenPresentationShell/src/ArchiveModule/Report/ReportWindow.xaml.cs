/*
 * Opens a report window for ShowReportArgs. The first time, it builds a ReportWindowVM with a
 * hidden DICOM template section and a separate preview window that shares that view model. Every
 * call then refreshes the view model with the new arguments. DicomReportStorage is initialized
 * first if it is not ready yet.
 */
using System.Windows;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ArchiveModule.View.Reports;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.Dicom.View.ViewModels.Reports;
using Alsaren.Presentation.Controls;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    /// <summary>
    /// Interaction logic for ReportWindow.xaml
    /// </summary>
    public partial class ReportWindow : FunctionWindow
    {
        /// <summary>
        /// Created together with the view model and kept for the window's lifetime; later calls do
        /// not recreate it.
        /// </summary>
        private ReportPreviewWindow _previewWindow;
        public ReportWindow()
            :base()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            // Guarded by the Initialized flag so that repeated calls skip initialization once
            // storage reports it is ready.
            if (!DicomReportStorage.Initialized)
            {
                DicomReportStorage.Initialize();
            }


            var showReportArgs = dataContext as ShowReportArgs;
            if (showReportArgs != null)
			{
                var reportWindowViewModel = DataContext as ReportWindowVM;
			    if (reportWindowViewModel == null)
			    {
			        reportWindowViewModel = new ReportWindowVM();
			        reportWindowViewModel.ReportEditViewModel.RegisterTemplateSection(new DicomTemplateSection{IsVisible = false});
			        DataContext = reportWindowViewModel;

                    _previewWindow = new ReportPreviewWindow { DataContext = reportWindowViewModel };
                    // Binds the preview's IsActivate to the view model's IsActive, so the view
                    // model decides when the preview is visible.
                    _previewWindow.SetBinding(ReportPreviewWindow.IsActivateProperty, "IsActive");
                    _previewWindow.Show();

			    }
                //可能同一份报告，ViewModel被创建之后，需要重新设置数据的问题。
                //譬如，在报告没有保存的情况下，查看检查采集不同的图像，就是同一份报告。
			    reportWindowViewModel.Update(showReportArgs);
			}
        }
    }
}
