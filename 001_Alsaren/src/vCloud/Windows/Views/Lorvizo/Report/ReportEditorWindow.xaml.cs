/*
 * Code-behind for the report editor window, which is kept alive and hidden rather than closed, and
 * which prints or exports the report being edited. Closing is cancelled and turned into a hide.
 * Showing either focuses a window that is already visible or, depending on the view model's
 * OpenInDisplayWindow flag, shows it ownerless or owned by the main window. Print builds an XPS
 * fixed document from the view model's template and report and opens the print page on it. Save As
 * picks a target from the organization's configured report folder or from a save dialog, writes
 * PDF or JPEG through ReportSaverContext, then notifies the view model.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using vCloud.Windows.Report.SaveAs;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// Interaction logic for ReportEditorWindow.xaml
    /// </summary>
    public partial class ReportEditorWindow
    {
        private bool _isShow = false;

        public ReportEditorWindow() : base()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        /// <summary>
        /// Close requests from the view model hide the window instead, marshalled to the UI thread.
        /// </summary>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            Dispatcher.Invoke(Hide);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling keeps this instance for reuse; clearing ShowInTaskbar takes the hidden
            // window off the taskbar.
            e.Cancel = true;
            Hide();
            ShowInTaskbar = false;
            base.OnClosing(e);
        }

        protected override void DoShow()
        {
            // OnClosing cleared this, so every show has to set it back; set before the show, which, owned by the
            // main window, lasts until the editor is hidden (ModalWindow).
            ShowInTaskbar = true;
            WindowState = WindowState.Maximized;
            // If the window is already visible it is only focused, and its current owner and show
            // path stay as they are.
            if (Visibility == Visibility.Visible)
            {
                Focus();
            }
            else
            {
                // In display-window mode the owner is cleared and the window is made visible
                // directly, bypassing ModalWindow.DoShow.
                if (DataContext is ReportEditorPageViewModel dataContext && dataContext.OpenInDisplayWindow)
                {
                    Owner = null;
                    Visibility = Visibility.Visible;
                    Activate();
                }
                else
                {
                    Owner = MainWindow.Instance;
                    base.DoShow();
                }
            }
        }

        private void OnPrint(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ReportEditorPageViewModel viewModel))
            {
                return;
            }
            viewModel.PrepareReport(true);
            // The XPS file name is GetSavedReportFileName plus ".xps".
            string savedReportFileName = GetSavedReportFileName(viewModel.GetPatientInfo())+ ".xps";
            var genrateDocumentResult = FixedDocumentGenerator.GenerateFixedDocument(viewModel.ReportTemplateInfo,viewModel.ReportViewModel, savedReportFileName);
            // Item1, the path of the generated XPS file, is what the print page receives.
            ShowPrintReportWindow(genrateDocumentResult.Item1);
        }

        private void OnSaveAs(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ReportEditorPageViewModel viewModel))
            {
                return;
            }
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            // Unlike printing, Save As also processes the selected remote images before the
            // document is generated.
            viewModel.PrepareReport(false);
            viewModel.ProcessSelectedRemoteImages();
             var examRecord = viewModel.Record;
            var orgDesc =examRecord.OrgnizationDescription;
            var fileName = GetSavedReportFileName(viewModel.GetPatientInfo());
            var  systemMananger = AppManager.Instance.GetManager<ISystemManager>();
            // The storage folder is matched on the exam record's organization description; with no
            // match FirstOrDefault yields null and the dialog path is used.
            var reportStorageInfo = systemMananger.GetParameter<EnumReportStorageParameter>("ReportStorage").ReportsPathInfoes.FirstOrDefault(x=>x.OrganizationName == orgDesc);
            var exportFormat = systemMananger.GetParameter<EnumStringParameter>("ReportExportFormat").Value;
            FormatEnum format = FormatEnum.Pdf;
            string fileExtensionName = ".pdf";
            // Only PDF and JPEG are recognised, case-insensitively. Any other value keeps the PDF
            // defaults set above.
            switch (exportFormat.ToUpperInvariant())
            {
                case  "PDF":
                    format = FormatEnum.Pdf;
                    fileExtensionName = ".pdf";
                    break;
                case "JPEG":
                    format = FormatEnum.Image;
                    fileExtensionName = ".jpg";
                    break;
            }

            string savedPath = string.Empty;
            string dir = string.Empty;
            if (reportStorageInfo != null)
            {
                dir = reportStorageInfo.Path;
            }

            // With no configured folder, or an empty path on the match, the user chooses the file.
            // Cancelling the dialog ends Save As with nothing written.
            if (string.IsNullOrEmpty(dir))
            {
                var saveFileDialog = InitalizeSaveFileDialog(fileName,format);
                if (saveFileDialog.ShowDialog() == true)
                {
                    savedPath = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // A configured folder is created if missing, and the file is saved there without a
                // prompt as the base name plus the format's extension.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                savedPath = Path.Combine(dir,(fileName+fileExtensionName)) ;
            }

            if (string.IsNullOrEmpty(savedPath))
            {
                uiManager.ShowHintMessage(TranslateHelper.Translate("FolderNotSetOrSelect"));
                return;
            }

            // The XPS document is generated first. ReportSaverContext then gets the format, the
            // document (Item2), the target path and the XPS path (Item1), and the view model
            // records the save against the exam record's Id.
            var result = FixedDocumentGenerator.GenerateFixedDocument(viewModel.ReportTemplateInfo,viewModel.ReportViewModel, fileName+".xps");
            ReportSaverContext.Instance.ExecuteSave(format,result.Item2,savedPath,result.Item1);
            viewModel.SaveAs(examRecord.Id);
        }

        private SaveFileDialog InitalizeSaveFileDialog(string fileName,FormatEnum format)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = TranslateHelper.Translate("ReportFileDialogFilter"),
                RestoreDirectory = true
            };

            // Filter indexes are 1-based. The translated filter string must list the PDF entry
            // first and the image entry second for this preselection to match.
            switch (format)
            {
                case FormatEnum.Pdf:
                    saveFileDialog.FilterIndex = 1;
                    break;
                case FormatEnum.Image:
                    saveFileDialog.FilterIndex = 2;
                    break;
            }

            // Only the base name is set here; the dialog supplies the extension of the selected
            // filter.
            saveFileDialog.FileName = fileName;
            return saveFileDialog;
        }


        private void PreviewList_OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (!(sender is UIElement obj))
                return;
            // Re-raises the wheel input on the sender as a MouseWheel event with the same device,
            // timestamp and delta; the original preview event is not marked handled.
            var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = obj
            };
            obj.RaiseEvent(eventArg);
        }
    }
}
