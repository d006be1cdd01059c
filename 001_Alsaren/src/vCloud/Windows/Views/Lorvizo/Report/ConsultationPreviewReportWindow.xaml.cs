/*
 * Shows a consultation report as a PDF in a Syncfusion viewer and lets the user print it, export
 * it or close the window. When a ConsultationPreviewReportPageViewModel is attached, the report is
 * built from its ReportInfo and rendered to PDF on a background task, then loaded into the viewer
 * on the UI thread. The same reload runs every time that view model raises RemoteImagesCompleted.
 * The handler is attached after the first load call and detached when the view model changes or
 * the window closes. On Loaded, parts of the viewer's template are hidden or restyled.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using vCloud.Windows.Views.Controls;
using Microsoft.Win32;
using Syncfusion.Windows.PdfViewer;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Managers;
using Alsaren.vCloud.Report.Models;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    ///     ConsultationPreviewReportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultationPreviewReportWindow
    {
        /// <summary>
        ///     构造函数
        /// </summary>
        public ConsultationPreviewReportWindow()
        {
            InitializeComponent();
            // Registers Header in the base window's CaptionElements list.
            CaptionElements = new FrameworkElement[] { Header };
            // Sets the base window's secondary-screen flag; the report below is likewise built
            // through CreateSecondaryScreensReport.
            NeedShowOnSecondaryScreen = true;
            // Removes the annotation tools from the viewer toolbar before any document is loaded.
            PdfViewer.ToolbarSettings.ShowAnnotationTools = false;
        }

        /// <summary>
        ///     隐藏Pdf的按钮
        /// </summary>
        private void HideUnusedButtonsForPdfViewer()
        {
            // Looked up once and reused for every navigation and zoom button below; FindResource
            // throws if the key cannot be found.
            var buttonToolbarItemStyle = (Style)FindResource("PdfViewerButtonStyle");
            // Template.FindName yields null when the part is absent or the template is not
            // applied, so each tweak in this method is skipped silently rather than failing.
            if (PdfViewer.Template.FindName("PART_OutlinePane", PdfViewer) is OutlinePane outlinePane)
            {
                // Decided by PageCount at the time this runs: for example 3 pages keeps the side
                // pane with only thumbnails, while 0 or 1 page collapses the whole pane.
                if (PdfViewer.PageCount > 1)
                {
                    PdfViewer.ThumbnailSettings.IsExpanded = true;
                    if (outlinePane.Template.FindName("PART_ThumbnailButton", outlinePane) is ButtonBase thumbnailButton)
                    {
                        thumbnailButton.Style = (Style)FindResource("PdfViewerToggleButtonStyle");
                    }
                    if (PdfViewer.Template.FindName("PART_ThumbnailPanel", PdfViewer) is ThumbnailPane thumbnailPane)
                    {
                        // The thumbnail pane's own zoom buttons get the same style as the main
                        // toolbar buttons.
                        var zoomOutbtn = thumbnailPane.Template.FindName("ZoomOut", thumbnailPane) as ButtonBase;
                        if (null != zoomOutbtn)
                        {
                            zoomOutbtn.Style = buttonToolbarItemStyle;
                        }

                        var zoomInbtn = thumbnailPane.Template.FindName("ZoomIn", thumbnailPane) as ButtonBase;
                        if (null != zoomInbtn)
                        {
                            zoomInbtn.Style = buttonToolbarItemStyle;
                        }
                    }
                    // Bookmark, layer, organize, redact and form-data tabs are collapsed so
                    // thumbnails are the only side-pane content left.
                    if (outlinePane.Template.FindName("PART_BookmarkButton", outlinePane) is ButtonBase bookmarkButton)
                    {
                        bookmarkButton.Visibility = Visibility.Collapsed;
                    }
                    if (outlinePane.Template.FindName("PART_LayerButton", outlinePane) is ButtonBase layerButton)
                    {
                        layerButton.Visibility = Visibility.Collapsed;
                    }
                    if (outlinePane.Template.FindName("PART_OrganizePages", outlinePane) is ButtonBase organizePages)
                    {
                        organizePages.Visibility = Visibility.Collapsed;
                    }
                    if (outlinePane.Template.FindName("PART_RedactButton", outlinePane) is ButtonBase redactButton)
                    {
                        redactButton.Visibility = Visibility.Collapsed;
                    }
                    if (outlinePane.Template.FindName("PART_FormData", outlinePane) is ButtonBase formDataButton)
                    {
                        formDataButton.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Besides hiding the pane, the first grid column is set to zero width so the
                    // page area takes the full width; the Count check avoids indexing an empty
                    // column list.
                    outlinePane.Visibility = Visibility.Collapsed;
                    if (PdfViewer.Template.FindName("PART_Grid", PdfViewer) is Grid pdfGrid)
                    {
                        if (pdfGrid.ColumnDefinitions.Count > 0)
                        {
                            pdfGrid.ColumnDefinitions[0].Width = new GridLength(0);
                        }
                    }
                }
            }

            if (PdfViewer.Template.FindName("PART_Toolbar", PdfViewer) is DocumentToolbar toolbar)
            {
                // Only the first visual child is recolored, and only when it is a Border.
                if (VisualTreeHelper.GetChild(toolbar, 0) is Border toolbarBorder)
                {
                    toolbarBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF4F4F4"));
                }
                // Save and Print are hidden from the viewer toolbar; this window has its own
                // PrintButton_Click and ExportButton_Click handlers for those actions.
                if (toolbar.Template.FindName("PART_ButtonSave", toolbar) is ButtonBase saveButton)
                {
                    saveButton.Visibility = Visibility.Collapsed;
                }
                if (toolbar.Template.FindName("PART_ButtonPrint", toolbar) is ButtonBase printButton)
                {
                    printButton.Visibility = Visibility.Collapsed;
                }
                // The separator is a Rectangle, not a button, so it is matched by that type.
                if (toolbar.Template.FindName("Part_NavigationToolsSeparator", toolbar) is Rectangle navSeparator)
                {
                    navSeparator.Visibility = Visibility.Collapsed;
                }
                if (toolbar.Template.FindName("PART_ButtonTextSearch", toolbar) is ButtonBase textSearchButton)
                {
                    textSearchButton.Visibility = Visibility.Collapsed;
                }
                if (toolbar.Template.FindName("PART_Fill", toolbar) is ButtonBase fillButton)
                {
                    fillButton.Visibility = Visibility.Collapsed;
                }
                if (toolbar.Template.FindName("PART_ButtonTextBoxFont", toolbar) is ButtonBase textBoxFontButton)
                {
                    textBoxFontButton.Visibility = Visibility.Collapsed;
                }
                if (toolbar.Template.FindName("PART_ButtonOpen", toolbar) is ButtonBase openButton)
                {
                    openButton.Visibility = Visibility.Collapsed;
                }
                // First, previous, next, last, zoom and fit buttons all receive the shared style
                // found at the start of this method.
                if (toolbar.Template.FindName("PART_ButtonGoToFirstPage", toolbar) is ButtonBase goFirstButton)
                {
                    goFirstButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonGoToPreviousPage", toolbar) is ButtonBase goPreviousButton)
                {
                    goPreviousButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonGoToNextPage", toolbar) is ButtonBase goNextButton)
                {
                    goNextButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonGoToLastPage", toolbar) is ButtonBase goLastButton)
                {
                    goLastButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonZoomOut", toolbar) is ButtonBase zoomOutButton)
                {
                    zoomOutButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonZoomIn", toolbar) is ButtonBase zoomInButton)
                {
                    zoomInButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonFitWidth", toolbar) is ButtonBase fitWidthButton)
                {
                    fitWidthButton.Style = buttonToolbarItemStyle;
                }
                if (toolbar.Template.FindName("PART_ButtonFitPage", toolbar) is ButtonBase fitPageButton)
                {
                    fitPageButton.Style = buttonToolbarItemStyle;
                }
            }
        }

        /// <summary>
        /// Detaches the reload handler from the view model currently held, so it no longer triggers
        /// reloads in this window once it is replaced.
        /// </summary>
        protected override void OnViewModelChanging()
        {
            base.OnViewModelChanging();
            if (ViewModel is ConsultationPreviewReportPageViewModel dataContext)
            {
                dataContext.RemoteImagesCompleted -= RemoteImagesCompleted;
            }
        }
        
        /// <summary>
        ///     view model改变
        /// </summary>
        protected override async void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            if (ViewModel is ConsultationPreviewReportPageViewModel dataContext)
            {
                // The initial load comes first and the handler is attached after the call returns.
                await LoadPdfDocumentAsync(dataContext.ReportInfo);
                dataContext.RemoteImagesCompleted += RemoteImagesCompleted;
            }
        }

        /// <summary>
        /// Each completion regenerates the whole PDF from the current ReportInfo and reloads the
        /// viewer.
        /// </summary>
        private async void RemoteImagesCompleted(object sender, EventArgs e)
        {
            if (ViewModel is ConsultationPreviewReportPageViewModel dataContext)
            {
                await LoadPdfDocumentAsync(dataContext.ReportInfo);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Detaches the handler on close so the view model stops calling into this window.
            if(DataContext is ConsultationPreviewReportPageViewModel dataContext)
            {
                dataContext.RemoteImagesCompleted -= RemoteImagesCompleted;
            }
        }
        
        /// <summary>
        ///     load pdf document
        /// </summary>
        /// <param name="reportInfo">报告对象</param>
        private async Task LoadPdfDocumentAsync(ReportInfo reportInfo)
        {
            // Report creation and PDF generation run on a thread-pool thread; if the report is
            // null or GeneratePdf returns false, the viewer keeps whatever it already shows.
            Task.Run(() =>
            {
                var reportManager = AppManager.Instance.GetManager<IReportManager>();
                var report = reportManager.CreateSecondaryScreensReport(reportInfo);
                if (report != null)
                {
                    // The stream holds the generated PDF bytes and is handed to the viewer as is.
                    var ms = new MemoryStream();
                    if (report.GeneratePdf(ms))
                    {
                        // The viewer is a UI control, so only the Load call is marshalled back to
                        // the dispatcher thread.
                        Dispatcher.Invoke(() =>
                        {
                            PdfViewer.Load(ms);
                        });
                    }
                }
            });
        }

        /// <summary>
        ///     ConsultationPreviewReportWindow Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConsultationPreviewReportWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            HideUnusedButtonsForPdfViewer();
        }

        /// <summary>
        ///     Print Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PdfViewer.Print(true);
        }

        /// <summary>
        ///     Export Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Remains empty unless a patient name is found, in which case the dialog opens without
            // a suggested name.
            string fileName = string.Empty;
            // Local time from year to second as 14 digits, appended to the suggested name.
            string timeStamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The chain short-circuits, so a different view model type, a null ReportInfo or a
            // missing PatientName entry all leave fileName empty.
            if (ViewModel is ConsultationPreviewReportPageViewModel ivm && ivm.ReportInfo != null && ivm.ReportInfo.ElementValues.Count > 0
                                                                        && ivm.ReportInfo.ElementValues.ContainsKey(ElementTag.PatientName))
            {
                fileName = ivm.ReportInfo.ElementValues[ElementTag.PatientName].GetValue().ToString();
            }

            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "Pdf|*.pdf"
            };
            if (!string.IsNullOrEmpty(fileName))
            {
                // For a patient name A the suggested name is A_ followed by the 14-digit
                // timestamp; the dialog filter supplies the .pdf extension.
                dlg.FileName = fileName + "_" + timeStamp;
            }
            // ShowDialog returns a nullable bool, so only an explicit true (not cancel or null)
            // proceeds to saving.
            if (dlg.ShowDialog() == true)
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                try
                {
                    // Saves the document already loaded in the viewer; no new PDF is generated
                    // here.
                    PdfViewer.Save(dlg.FileName);
                    uiManager.ShowHintMessage("ExportSuccess");
                }
                catch (Exception exception)
                {
                    uiManager.ShowHintMessage(TranslateHelper.Translate("ExportFailed"));
                    Logger.WriteLineError($"Export Report Failed:{exception}");
                }
            }
        }
        
        private void ClosePreview_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        private void selectedQualityType_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the selectedQualityType element flips the combo box's drop-down open or
            // closed.
            QualityTypeCombo.IsDropDownOpen = !QualityTypeCombo.IsDropDownOpen;
        }

        private void QualityTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // After the first selection the selectedQualityType element is collapsed, and nothing
            // in this class shows it again.
            selectedQualityType.Visibility = Visibility.Collapsed;
        }
    }
}
