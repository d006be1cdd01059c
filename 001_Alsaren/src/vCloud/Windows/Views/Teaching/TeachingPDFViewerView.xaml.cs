/*
 * Shows a PDF supplied by a TeachingPDFPreviewViewModel in a Syncfusion PdfViewer. When that view
 * model becomes the DataContext, the view subscribes to its OnPDFFileReady event. Each path the
 * event delivers is loaded into the viewer, and then the viewer's outline pane and several toolbar
 * buttons are hidden. Both steps go through the view's Dispatcher with Invoke, so the event may be
 * raised from any thread, and loading finishes before hiding starts.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.PdfViewer;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// TeachingPDFViewerView.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingPDFViewerView
    {
        /// <summary>
        /// Path of the last PDF handed to LoadPdf, set on the UI thread just before the file is
        /// opened.
        /// </summary>
        private string binaryFilePath;
        public TeachingPDFViewerView()
        {
            InitializeComponent();
            // Header2 exists only after InitializeComponent, so the caption list is assigned after
            // it.
            CaptionElements = new FrameworkElement[] { Header2 };
            NeedShowOnSecondaryScreen = true;
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Subscribes only when the new DataContext is a TeachingPDFPreviewViewModel; any other
        /// value, including null, is ignored.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as TeachingPDFPreviewViewModel;
            if (viewModel != null)
            {
                viewModel.OnPDFFileReady += OnPDFFileArrived;
            }
        }

        private void OnPDFFileArrived(string obj)
        {
            LoadPdf(obj);
            HideUnusedButtonsForPdfViewer();
        }

        private void HideUnusedButtonsForPdfViewer()
        {
            // Hides the outline pane and six toolbar items: text search, fill toggle, text box
            // font, open, save and print. Each template part is looked up by name and
            // null-checked, so a template that lacks one of them throws nothing, and the other
            // parts are still hidden.
            this.Dispatcher.Invoke(() =>
            {
                // 隐藏多余的大纲栏
                var part_OutlinePane = this.PdfViewer.Template.FindName("PART_OutlinePane", this.PdfViewer) as OutlinePane;
                if (part_OutlinePane != null)
                {
                    part_OutlinePane.Visibility = Visibility.Collapsed;
                }

                // 隐藏多余按钮
                var toolbar = this.PdfViewer.Template.FindName("PART_Toolbar", this.PdfViewer) as DocumentToolbar;
                if (toolbar != null)
                {
                    var part_ButtonTextSearch = toolbar.Template.FindName("PART_ButtonTextSearch", toolbar) as Button;
                    if (part_ButtonTextSearch != null)
                    {
                        part_ButtonTextSearch.Visibility = Visibility.Collapsed;
                    }

                    var part_Fill = toolbar.Template.FindName("PART_Fill", toolbar) as System.Windows.Controls.Primitives.ToggleButton;
                    if (part_Fill != null)
                    {
                        part_Fill.Visibility = Visibility.Collapsed;
                    }

                    var part_ButtonTextBoxFont = toolbar.Template.FindName("PART_ButtonTextBoxFont", toolbar) as Button;
                    if (part_ButtonTextBoxFont != null)
                    {
                        part_ButtonTextBoxFont.Visibility = Visibility.Collapsed;
                    }

                    var part_ButtonOpen = toolbar.Template.FindName("PART_ButtonOpen", toolbar) as Button;
                    if (part_ButtonOpen != null)
                    {
                        part_ButtonOpen.Visibility = Visibility.Collapsed;
                    }

                    var part_ButtonSave = toolbar.Template.FindName("PART_ButtonSave", toolbar) as Button;
                    if (part_ButtonSave != null)
                    {
                        part_ButtonSave.Visibility = Visibility.Collapsed;
                    }

                    var part_ButtonPrint = toolbar.Template.FindName("PART_ButtonPrint", toolbar) as Button;
                    if (part_ButtonPrint != null)
                    {
                        part_ButtonPrint.Visibility = Visibility.Collapsed;
                    }
                }
            });
        }
        private void LoadPdf(string path)
        {
            try
            {
                // Dispatcher.Invoke runs synchronously and rethrows exceptions from the delegate.
                // A missing or locked file therefore reaches the catch below and is logged, rather
                // than escaping to whoever raised OnPDFFileReady.
                this.Dispatcher.Invoke(() =>
                {
                    // 默认关闭批注
                    this.PdfViewer.ToolbarSettings.ShowAnnotationTools = false;
                    this.binaryFilePath = path;
                    FileStream fileStream = new FileStream(this.binaryFilePath, FileMode.Open, FileAccess.Read);
                    this.PdfViewer.Load(fileStream);
                });
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("LoadTeachingPdfDocument Error:{0}", e ));
            }
        }
    }
}
