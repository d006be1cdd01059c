/*
 * Shows the report editor as a maximized window that is reused and bound to a
 * NewReportEditorPageViewModel. Closing is cancelled and passed to the view model's CloseCommand.
 * Close requests only hide the window and remove it from the taskbar until DoShow brings it back.
 * Printing refreshes remote images, rewrites the patient gender into the template's own option
 * text, builds a Word document, converts it to PDF in memory and prints it through a
 * PdfViewerControl that is never shown. Wheel events inside list boxes are re-raised so that outer
 * containers scroll, and the image tab control selects its first visible tab.
 */
namespace vCloud.Windows.Views.Lorvizo.Report
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Microsoft.Win32;

    using Syncfusion.DocIO.DLS;
    using Syncfusion.DocToPDFConverter;
    using Syncfusion.Pdf;
    using Syncfusion.Windows.PdfViewer;

    using vCloud.Windows.Report.SaveAs;
    using Alsaren.vCloud.Report.Interfaces;
    using Alsaren.vCloud.Report.Models;
    using vCloud.Windows.Helpers;

    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
    using Alsaren.vCloud.ReportGenerator;

    public partial class NewReportEditorWindow : BaseWindow
    {
        /// <summary>
        /// These are the only two gender values TranslateGenderValueToSelecteItem rewrites; any
        /// other value passes through unchanged.
        /// </summary>
        private const string Female = "Female";
        private const string Male = "Male";

        /// <summary>
        /// These are localized words accepted as the male option in a template's gender list; the
        /// female list below plays the same role for "Female".
        /// </summary>
        private readonly IEnumerable<string> _maleList =
            new List<string> { "男", "雄", "公", "雄性" };

        private readonly IEnumerable<string> _femaleList =
            new List<string> { "女", "雌", "母", "雌性" };

        public NewReportEditorWindow( )
        {
            InitializeComponent( );

            CaptionElements = new FrameworkElement[] { Header };
            NeedShowOnSecondaryScreen = true;

            // Carotid
            if (OemHelper.IsCarotid)
            {
                // In the carotid OEM variant, the ObGraphes, worksheet and template-selection
                // panels are hidden, and the images tab and commit button get translated labels.
                ObGraphesTab.Visibility = Visibility.Collapsed;
                WorksheetsTab.Visibility = Visibility.Collapsed;
                SelectReportTemplatePanel.Visibility = Visibility.Collapsed;

                RemoteImagesTab.Header = TranslateHelper.Translate("UltrasoundImages");
                CommitBtn.Content = TranslateHelper.Translate("Finish");
            }
        }

        protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
        {
            // A visible editor hands closing to the view model; for a hidden one, the close is
            // just swallowed.
            e.Cancel = true;

            if ( Visibility == Visibility.Visible )
            {
                var viewModel = DataContext as NewReportEditorPageViewModel;
                viewModel?.CloseCommand.Execute( null );
            }
        }

        protected override void OnClosedRequest( object sender, EventArgs eventArgs )
        {
            Dispatcher.Invoke( () =>
            {
                Hide( );
                // The window stays off the taskbar while hidden; DoShow sets ShowInTaskbar back to
                // true.
                ShowInTaskbar = false;
            } );
        }

        protected override void DoShow( )
        {
            // On the first show of a hidden window, the owner is set, the window is maximized and
            // the body is scrolled to the top before base.DoShow. A window that is already visible
            // only gets focus.
            if ( Visibility != Visibility.Visible )
            {
                Owner = MainWindow.Instance;
                // 固定窗体大小 2018-01-24
                WindowState = WindowState.Maximized;
                if ( scrollBody != null )
                {
                    scrollBody.ScrollToTop( );
                }

                base.DoShow( );
            }
            else
            {
                Focus( );
            }

            // These lines run in both branches, so an editor that is already visible but was
            // restored to normal size is maximized again.
            ShowInTaskbar = true;
            WindowState = WindowState.Maximized;
        }

        // Listbox中的，也做转移。
        private void PreviewList_OnPreviewMouseWheel( object sender, MouseWheelEventArgs e )
        {
            // 1. 获取事件源控件
            if ( !( sender is UIElement uiElement ) )
            {
                return;
            }
            // Nothing is forwarded unless the wheel event started inside a ListBox.
            var listBox = UIHelper.FindVisualParent<ListBox>( e.OriginalSource as DependencyObject );

            if ( listBox == null )
            {
                return;
            }

            // 2.查找父容器的scrollView
            var scrollView = UIHelper.FindVisualParent<ListBox>( listBox );
            // If another ListBox encloses the one found, a new bubbling MouseWheel event with the
            // same delta is raised on it, with the found list box as source.
            if ( scrollView != null )
            {
                // 3.转发事件给父容器
                var eventArgs = new MouseWheelEventArgs( e.MouseDevice, e.Timestamp, e.Delta )
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = listBox
                };

                scrollView.RaiseEvent( eventArgs );
            }

            // 4.转发事件给自己
            var uiEventArgs = new MouseWheelEventArgs( e.MouseDevice, e.Timestamp, e.Delta )
            {
                RoutedEvent = MouseWheelEvent,
                Source = uiElement
            };
            // The wheel is also raised as a MouseWheel event from the sender, so the sender's
            // ancestors receive it. The original preview event is not marked handled.
            uiElement.RaiseEvent( uiEventArgs );
        }

        private async void OnPrint( object sender, RoutedEventArgs e )
        {
            try
            {
                if ( DataContext is NewReportEditorPageViewModel viewModel )
                {
                    // Images are refreshed and gender is mapped first, because the generator reads
                    // viewModel.ReportInfo as it stands at that moment.
                    await viewModel.UpdateRemoteImages();
                    TranslateGender( viewModel.ReportInfo );
                    var document = ReportWordDocumentManager.GetGenerateWordDocument( viewModel.ReportInfo );

                    // If the generator returns null, nothing is printed and nothing is logged.
                    if ( document != null )
                    {
                        var convert = new DocToPDFConverter();
                        PdfDocument pdfDocument = convert.ConvertToPDF((WordDocument)document);

                        // The PDF lives only in memory; the viewer control is never added to the
                        // visual tree and is used only to print.
                        var memoryStream = new System.IO.MemoryStream();
                        pdfDocument.Save(memoryStream);
                        var control = new PdfViewerControl();
                        control.Load(memoryStream);
                        control.Print(true);
                    }
                }
            }
            catch ( Exception ex )
            {
                // Every failure ends here, including one from the awaited image update, so no
                // exception escapes the async void handler.
                Logger.WriteLineError( $"Print report error {ex}" );
            }
        }

        private SaveFileDialog InitalizeSaveFileDialog(string fileName, FormatEnum format)
        {
            var saveFileDialog = new SaveFileDialog
            {
                RestoreDirectory = true
            };

            // Image sets filter index 2 and Pdf sets index 1; any other FormatEnum value leaves
            // the dialog without a filter.
            switch (format)
            {
                case FormatEnum.Image:
                    saveFileDialog.FilterIndex = 2;
                    saveFileDialog.Filter = TranslateHelper.Translate("ReportFileDialogFilterJpeg");
                    break;
                case FormatEnum.Pdf:
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.Filter = TranslateHelper.Translate("ReportFileDialogFilterPdf");
                    break;
            }

            saveFileDialog.FileName = fileName;
            return saveFileDialog;
        }

        private void TranslateGender(ReportInfo reportInfo)
        {
            // 将性别转化为模板指定的值
            var sex = reportInfo.Template.Blocks.SelectMany(b=> b.Elements).FirstOrDefault(e=> ElementTag.PatientGender.Equals(e.Tag)) as SingleSelected;
            // This acts only when the template has a SingleSelected element tagged PatientGender
            // and the report holds a TextElementValue for that tag; the value is replaced in
            // place.
            if (sex != null && reportInfo.ElementValues.TryGetValue(ElementTag.PatientGender, out var value))
            {
                if (value is TextElementValue textValue)
                {
                    textValue.Value = TranslateGenderValueToSelecteItem(textValue.Value, sex.Items);
                }
            }
        }

        private string TranslateGenderValueToSelecteItem(string value, List<string> items)
        {
            // Example: for "Male" with items ["男", "女"], the result is "男". If no item is in
            // _maleList, the result stays "Male". The match is exact, so "male" is not rewritten.
            if (value == Male)
            {
                var male = items.FirstOrDefault(i => _maleList.Contains(i));
                if (!string.IsNullOrEmpty(male))
                {
                    return male;
                }
            }

            if (value == Female)
            {
                var female = items.FirstOrDefault(i => _femaleList.Contains(i));
                if (!string.IsNullOrEmpty(female))
                {
                    return female;
                }
            }

            return value;
        }

        private void TabControlDatas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler checks the Visibility property, so the default tab is chosen again each
            // time the control becomes visible.
            if (TabControlDatas.Visibility == Visibility.Visible)
            {
                SetDefaultSelectedIndex();
            }
        }

        private void TabControlDatas_Loaded(object sender, RoutedEventArgs e)
        {
            SetDefaultSelectedIndex();
        }

        private void SetDefaultSelectedIndex()
        {
            // This needs DataContext to be a NewReportEditorPageViewModel whose ImagesSection is a
            // TabControlViewModel; otherwise the casts throw.
            var items = ((TabControlViewModel)(DataContext as NewReportEditorPageViewModel).ImagesSection).TabItems;
            // The first visible tab is selected. If no tab is visible, IndexOf(null) gives -1 and
            // no tab is selected.
            TabControlDatas.SelectedIndex = items.IndexOf(items.FirstOrDefault(c => c.IsVisible));
        }

    }
}
