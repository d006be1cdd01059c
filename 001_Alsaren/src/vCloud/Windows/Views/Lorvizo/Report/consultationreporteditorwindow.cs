/*
 * Shows a consultation report editor as a modal window that is placed on another monitor and is
 * hidden rather than closed. Closing goes through the view model's close command, and a close
 * request hides the window and removes it from the taskbar. The print and save-as handlers both
 * read the report from the DataContext view model. Each first rewrites the stored patient gender
 * into the text of the matching option in the template, then passes the report to
 * ReportWordDocumentManager. Printing turns the generated Word document into a PDF in memory and
 * sends it to a print dialog, while saving asks the user for a file and exports the report in the
 * format chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocToPDFConverter;
using Syncfusion.Windows.PdfViewer;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;
using Alsaren.vCloud.ReportGenerator;
using vCloud.Windows.Report;
using SaveAs = vCloud.Windows.Report.SaveAs;
using Screen = System.Windows.Forms.Screen;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// ConsultationReportEditorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultationReportEditorWindow : ModalWindow
    {
        private const string Female = "Female";
        private const string Male = "Male";
        /// <summary>
        /// Option texts counted as male or female when matching the template's gender choices; the
        /// match is exact, so "男性" is not in the list.
        /// </summary>
        private readonly IEnumerable<string> _maleList = new List<string> { "男", "雄", "公", "雄性" };
        private readonly IEnumerable<string> _femaleList = new List<string> { "女", "雌", "母", "雌性" };

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsultationReportEditorWindow" /> class.
        /// </summary>
        public ConsultationReportEditorWindow()
            : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
            this.NeedShowOnSecondaryScreen = true;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The close is always cancelled, so the window is never destroyed; when it is visible,
            // the view model's close command decides, and OnClosedRequest hides it.
            e.Cancel = true;
            if (this.Visibility == Visibility.Visible)
            {
                if (this.DataContext is ConsultationReportEditorPageViewModel popupViewModel)
                {
                    popupViewModel.CloseCommand.Execute(null);
                }
            }
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.Hide();
                this.ShowInTaskbar = false;
            });
        }

        protected override void DoShow()
        {
            // The window is shown in the Normal state so Top and Left can position it, then it is
            // set to Minimized and then Maximized to fill the screen it was moved to.
            this.WindowState = WindowState.Normal;
            this.Show();
            var allScreens = Screen.AllScreens;
            //All screens ordered by their left position from left to right in windows system setting.
            var sortedScreens = allScreens.OrderBy(r => r.Bounds.X);
            // With one screen the first one reported is used; with two, index 1 of the
            // left-to-right order (the right-hand one); with three or more, index 2. For example,
            // screens at X = -1920, 0 and 1920 give the one at 1920.
            var screen = allScreens.FirstOrDefault();
            if (allScreens.Count() == 2)
            {
                screen = sortedScreens.ToList()[1];
            }
            else if (allScreens.Count() > 2)
            {
                screen = sortedScreens.ToList()[2];
            }
            // Top is always 0, whatever the chosen screen's working-area top is.
            this.Top = 0;
            this.Left = screen.WorkingArea.Left;
            this.ShowInTaskbar = true;
            this.WindowState = WindowState.Minimized;
            this.WindowState = WindowState.Maximized;
        }

        private async void OnPrint(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.DataContext is ConsultationReportEditorPageViewModel consultationReportEditorPageViewModel)
                {
                    // This changes ReportInfo in place, so the generated document shows the
                    // template's own gender option text.
                    TranslateGender(consultationReportEditorPageViewModel.ReportInfo);
                    var document = ReportWordDocumentManager.GetGenerateWordDocument(consultationReportEditorPageViewModel.ReportInfo);
                    if (document != null)
                    {
                        //convert word document to pdf document.
                        var pdfDocument = new DocToPDFConverter().ConvertToPDF((WordDocument)document);
                        var pdfDocumentStream = new MemoryStream();
                        pdfDocument.Save(pdfDocumentStream);

                        //load pdf document obj. form stream.
                        var pdfDocView = new PdfDocumentView();
                        pdfDocView.Load(pdfDocumentStream);

                        //set print page setting.
                        var printPageDialog = new PrintDialog();
                        // The report is printed only if the user confirms the dialog; cancelling
                        // leaves nothing printed.
                        if (printPageDialog.ShowDialog() == true)
                        {
                            //show print window.
                            printPageDialog.PrintDocument(pdfDocView.PrintDocument.DocumentPaginator, "PrintReportJob");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during generation, conversion or printing is logged here and not
                // passed on, since the handler is async void.
                Logger.WriteLineError($"Print report error {ex}");
            }
        }

        private async void OnSaveAs(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ConsultationReportEditorPageViewModel consultationReportEditorPageViewModel)
            {
                var pathInfo = consultationReportEditorPageViewModel.CurrentReportPath;
                // The top window is recorded before this window is collapsed, so the finally block
                // can give it focus again.
                var currentWindow = PlatformProvider.Current.GetTopWindow();
                try
                {
                    // The editor is hidden while the save dialog is open and shown again in the
                    // finally block, on success, cancel or error.
                    this.Visibility = Visibility.Collapsed;
                    // The button's Tag must hold a FormatEnum member name; any other text makes
                    // Enum.Parse throw, which is logged below.
                    var formatEnum = (SaveAs.FormatEnum)Enum.Parse(typeof(SaveAs.FormatEnum), (string)((Button)sender).Tag);
                    var reportNameEx = string.Empty;
                    switch (formatEnum)
                    {
                        case SaveAs.FormatEnum.Image:
                            reportNameEx = ".jpeg";
                            break;
                        case SaveAs.FormatEnum.Pdf:
                            reportNameEx = ".pdf";
                            break;
                        default:
                            break;
                    }
                    var fileDialog = this.InitalizeSaveFileDialog(consultationReportEditorPageViewModel.ReportFullName, formatEnum);
                    var result = fileDialog.ShowDialog();
                    if (result == true)
                    {
                        //report full path.
                        var fullNameWithPath = fileDialog.FileName;
                        //report name.
                        var fileName = fileDialog.SafeFileName;
                        //report path.
                        var homePath = fullNameWithPath.Replace(fileName, "");
                        TranslateGender(consultationReportEditorPageViewModel.ReportInfo);
                        ReportWordDocumentManager.SaveReport(consultationReportEditorPageViewModel.ReportInfo, formatEnum, fileName, homePath);
                        // After exporting, the report is also saved to the view model's current
                        // report path.
                        consultationReportEditorPageViewModel.SaveReport(consultationReportEditorPageViewModel.CurrentReportPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"SaveAs{pathInfo.HomePath}{pathInfo.ReportName} fail, error:" + ex.Message);
                }
                finally
                {
                    if (this.Visibility == Visibility.Collapsed)
                    {
                        this.Visibility = Visibility.Visible;
                        currentWindow.Focus();
                    }
                }
            }
        }

        private SaveFileDialog InitalizeSaveFileDialog(string fileName, SaveAs.FormatEnum format)
        {
            // The filter text comes from translation resources, and a format other than Image or
            // Pdf keeps the dialog's default filter and index.
            var saveFileDialog = new SaveFileDialog() { RestoreDirectory = true };
            switch (format)
            {
                case SaveAs.FormatEnum.Image:
                    saveFileDialog.FilterIndex = 2;
                    saveFileDialog.Filter = TranslateHelper.Translate("ReportFileDialogFilterJpeg");
                    break;
                case SaveAs.FormatEnum.Pdf:
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.Filter = TranslateHelper.Translate("ReportFileDialogFilterPdf");
                    break;
                default:
                    break;
            }
            saveFileDialog.FileName = fileName;
            return saveFileDialog;
        }

        private void TranslateGender(ConsultationReportInfo reportInfo)
        {
            // Takes the first element across all blocks tagged PatientGender; nothing changes
            // unless it is a SingleSelected element and its stored value is a TextElementValue.
            var element = reportInfo.Template
                .Blocks
                .SelectMany(b => b.Elements)
                .FirstOrDefault(e => ElementTag.PatientGender.Equals(e.Tag));
            if (element is SingleSelected td)
            {
                if (reportInfo.ElementValues.TryGetValue(ElementTag.PatientGender, out IElementValue v))
                {
                    if (v is TextElementValue textElementValue)
                    {
                        textElementValue.Value = TranslateGenderValueToSelecteItem(textElementValue.Value, td.Items);
                    }
                }
            }
        }

        /// <summary>
        /// "Male" maps to the first item found in _maleList and "Female" to the first found in
        /// _femaleList. For example, items ["男", "女"] with "Female" give "女". A value with no
        /// match, or one that is neither constant, is returned unchanged. So a second call, which
        /// now sees the option text, leaves the value as it is.
        /// </summary>
        private string TranslateGenderValueToSelecteItem(string value, List<string> items)
        {
            if (value == Male)
            {
                var item = items.FirstOrDefault(i => _maleList.Contains(i));
                if (!string.IsNullOrEmpty(item))
                {
                    return item;
                }
            }
            if (value == Female)
            {
                var item = items.FirstOrDefault(i => _femaleList.Contains(i));
                if (!string.IsNullOrEmpty(item))
                {
                    return item;
                }
            }
            return value;
        }
    }
}
