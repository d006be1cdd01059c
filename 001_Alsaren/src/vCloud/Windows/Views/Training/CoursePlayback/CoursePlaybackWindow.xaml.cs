/*
 * Plays a course through coursePlaybackPlayer and shows a PDF in a Syncfusion viewer, with a
 * CefSharp drag handler that refuses drags. When the DataContext becomes a
 * VideoPlayerPageGuiPeiViewModel, the window subscribes to its PDF-ready event and initialises it
 * with its file token. It can also ask Windows to exclude the window from screen capture, and it
 * sizes PdfGrid from the work area. A PDF-ready notification loads the file and then trims the
 * viewer toolbar, zooming out on narrower screens. Closing disposes the player, resets its grid,
 * stops the live video time check and detaches the DataContext handler.
 */
namespace vCloud.Windows.Views.Training.CoursePlayback
{
    using CefSharp;
    using CefSharp.Enums;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
    //using Alsaren.vCloud.Common.Client.Services.Localize;
    using Alsaren.vCloud.Common.Vid2;
    //using Alsaren.vCloud.Common.Vid2Codec;
    //using vCloud.Windows.Vid2;
    using vCloud.Windows.Views.Controls;

    /// <summary>
    /// CefSharp drag handler that cancels every drag entering the page and ignores draggable-region
    /// updates.
    /// </summary>
    public class DragHandler : IDragHandler
    {
        #region IDragHandler
        public bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            //Cancel the drag operation (drag/drop , new browser etc)
            return true;
        }

        /// <summary>
        /// Called when an element has been identified with a -webkit-app-region CSS rule
        /// (draggable regions) or was previously identified and the region(s) have been
        /// updated via a layout change.
        /// </summary>
        /// <param name="chromiumWebBrowser">the ChromiumWebBrowser control representing the source of this event</param>
        /// <param name="browser">the browser object for this event</param>
        /// <param name="frame">the frame object that holds the document for this event</param>
        /// <param name="regions">the list of draggable regions. If this list is empty then the entire frame should be considered a draggable region if the frame parameter is the main frame</param>
        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions)
        {
        }
        #endregion
    }
    /// <summary>
    /// Interaction logic for CoursePlaybackWindow.xaml
    /// </summary>
    public partial class CoursePlaybackWindow : BaseWindow
    {
        /// <summary>
        /// Win32 display-affinity call. With WDA_MONITOR, the window's content is shown only on the
        /// monitor and is excluded from screen capture.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);
        private const uint WDA_MONITOR = 0x00000001;
        /// <summary>
        /// Native window handle, zero until BaseWindow_Loaded fills it in. Capture exclusion in
        /// OnDataContextChanged depends on Loaded having run first.
        /// </summary>
        IntPtr _handle;

        public CoursePlaybackWindow()
        {
            this.InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header, };
            NeedShowOnSecondaryScreen = true;
        }

        /// <summary>
        /// Teardown order: dispose the player, run the close-request cleanup directly with null
        /// event args, then let the base window finish closing.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.coursePlaybackPlayer?.Dispose();
            OnClosedRequest(this, null);
            base.OnClosed(e);
        }
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            try
            {
                // Dispatcher.Invoke runs the switch of the player grid to pixel sizing on the
                // window's thread, whichever thread calls this.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    coursePlaybackPlayer?.SetGridSize(GridUnitType.Pixel);
                }));
                (this.DataContext as VideoPlayerPageViewModel)?.StopLiveVideoTimeCheck();
            }
            catch (Exception e)
            {
                // Failures here are only logged, so base.OnClosedRequest and the handler removal
                // below still run.
                Logger.WriteLineError("OnClosedRequest===========" + e.StackTrace);
            }
            base.OnClosedRequest(sender, eventArgs);

            // Detached last, so later DataContext changes no longer reach OnDataContextChanged.
            this.DataContextChanged -= OnDataContextChanged;
        }


        /// <summary>
        /// Only a VideoPlayerPageGuiPeiViewModel triggers setup. The handler is attached before
        /// Init, so a ready event raised during Init already reaches OnPDFFileArrived.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is VideoPlayerPageGuiPeiViewModel vm)
            {
                vm.OnPDFFileReady += OnPDFFileArrived;
                vm.Init(vm.FileToken);
                try
                {
                    if (vm != null && vm.ForbiddenScreenShot)
                    {
                        // The result is compared with WDA_MONITOR (1), and any other return value
                        // is logged as an error.
                        if (SetWindowDisplayAffinity(_handle, WDA_MONITOR) != WDA_MONITOR)
                        {
                            Logger.WriteLineError("Can not set windows display affinity");
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Error happened VideoPlayerPageGuiPeiViewModel datacontext changed " + ex.Message);
                }
                finally
                {
                    // Placed in finally so the width is set even when the affinity call throws.
                    // The width is half the work-area width less 60; a 1920-wide work area gives
                    // 960 - 60 = 900.
                    PdfGrid.Width = (System.Windows.SystemParameters.WorkArea.Size.Width / 2) - 60;
                }
            }
        }


        #region PDF Viewer
        /// <summary>
        /// LoadPdf waits on its own dispatcher call, so the document is loaded before the toolbar
        /// is trimmed.
        /// </summary>
        private void OnPDFFileArrived(string obj)
        {
            LoadPdf(obj);
            this.Dispatcher.Invoke(new Action(() =>
            {
                HideUnusedButtonsForPdfViewer();
            }));
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _handle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// Looks up named parts in the PdfViewer and toolbar templates and collapses each one
        /// found. Missing parts are skipped, and any exception silently stops the remaining steps.
        /// </summary>
        private void HideUnusedButtonsForPdfViewer()
        {
            try
            {
                var outlinePane = PdfViewer.Template.FindName("PART_OutlinePane", PdfViewer) as Syncfusion.Windows.PdfViewer.OutlinePane;
                if (outlinePane != null)
                {
                    outlinePane.Visibility = Visibility.Collapsed;
                }

                //tool bar
                var toolBar = PdfViewer.Template.FindName("PART_Toolbar", PdfViewer) as Syncfusion.Windows.PdfViewer.DocumentToolbar;
                if (toolBar != null)
                {
                    var burnToCdButton = toolBar.Template.FindName("PART_ButtonTextSearch", toolBar) as Button;
                    if (burnToCdButton != null)
                    {
                        burnToCdButton.Visibility = Visibility.Collapsed;
                    }
                    var uploadButton = toolBar.Template.FindName("PART_Fill", toolBar) as System.Windows.Controls.Primitives.ToggleButton;
                    if (uploadButton != null)
                    {
                        uploadButton.Visibility = Visibility.Collapsed;
                    }
                    var printButton = toolBar.Template.FindName("PART_ButtonTextBoxFont", toolBar) as Button;
                    if (printButton != null)
                    {
                        printButton.Visibility = Visibility.Collapsed;
                    }

                    var openButton = toolBar.Template.FindName("PART_ButtonOpen", toolBar) as Button;
                    if (openButton != null)
                    {
                        openButton.Visibility = Visibility.Collapsed;
                    }
                    var saveButton = toolBar.Template.FindName("PART_ButtonSave", toolBar) as Button;
                    if (saveButton != null)
                    {
                        saveButton.Visibility = Visibility.Collapsed;
                    }
                    var fillApplyButton = toolBar.Template.FindName("PART_ButtonPrint", toolBar) as Button;
                    if (fillApplyButton != null)
                    {
                        fillApplyButton.Visibility = Visibility.Collapsed;
                    }
                    // Zoom-out is clicked once for each threshold the work-area width is at or
                    // below. A width of 1920 gets none, 1600 gets one, and 1280 gets two because
                    // both checks pass.
                    if (SystemParameters.WorkArea.Size.Width <= 1800)
                    {
                        //zoom
                        var zoomOutButton = toolBar.Template.FindName("PART_ButtonZoomOut", toolBar) as Button;
                        if (zoomOutButton != null)
                        {
                            zoomOutButton.Dispatcher.Invoke(new Action(() =>
                            {
                                zoomOutButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }));
                        }
                    }

                    if (SystemParameters.WorkArea.Size.Width <= 1280)
                    {
                        //zoom
                        var zoomOutButton = toolBar.Template.FindName("PART_ButtonZoomOut", toolBar) as Button;
                        if (zoomOutButton != null)
                        {
                            zoomOutButton.Dispatcher.Invoke(new Action(() =>
                            {
                                zoomOutButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }));
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Path of the most recently requested PDF; only LoadPdf sets it.
        /// </summary>
        string binaryFilePath;
        /// <summary>
        /// The whole step runs on the dispatcher thread: it turns off annotation tools, opens the
        /// file read-only and hands the stream to PdfViewer.Load. Errors such as a missing file are
        /// logged and not rethrown.
        /// </summary>
        private void LoadPdf(string path)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.PdfViewer.ToolbarSettings.ShowAnnotationTools = false;
                    binaryFilePath = path;
                    System.IO.FileStream fileStream = new System.IO.FileStream(binaryFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    PdfViewer.Load(fileStream);
                }));

            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("LoadTeachingPdfDocument Error:{0}", ex));
            }
        }
        #endregion PDF Viewer
    }
}
