/*
 * Shows the current image of an ImageDisplayPageViewModel and lets the user resize, pan, page
 * through and save it. Image size is set through ImageContent's Width and Height. Loading,
 * resizing the window and paging all fit the image back to the area between Header and
 * ControlPanel. Buttons and the mouse wheel grow or shrink it by 10% a step. Panning works by
 * shifting ImageContent's margin and is only allowed while the image is larger than that area. The
 * two mouse fields carry the drag state from button-down through each move to button-up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    ///     Interaction logic for ImageMessageWindow.xaml
    /// </summary>
    public partial class ImageMessageWindow : BaseWindow
    {
        /// <summary>
        /// True between a mouse-down and a mouse-up on the image, so moves only pan while a press
        /// started on the image.
        /// </summary>
        bool _mouseDown;
        /// <summary>
        /// Window-relative point of the last drag step, replaced on every move so each step adds
        /// only the distance since the previous one.
        /// </summary>
        Point _holdPosition;

        public double ImageAreaWidth => ActualWidth;

        /// <summary>
        /// Height left for the image after the header and control panel rows are taken out of the
        /// window height.
        /// </summary>
        public double ImageAreaHeight => ActualHeight - Header.ActualHeight - ControlPanel.ActualHeight;

        public ImageMessageWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            SizeChanged += OnSizeChanged;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Resets any pan offset as well as the size, so a resize always leaves the image fitted
        /// and unshifted.
        /// </summary>
        void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            ImageContent.Margin = new Thickness(0);
            ImageContent.Width = ImageAreaWidth;
            ImageContent.Height = ImageAreaHeight;
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ImageContent.Width = ImageAreaWidth;
            ImageContent.Height = ImageAreaHeight;
        }

        void OnClickZoomOut(object sender, RoutedEventArgs e)
        {
            ZoomOut();
        }

        void OnClickZoomIn(object sender, RoutedEventArgs e)
        {
            ZoomIn();
        }

        void ZoomIn()
        {
            // Lower limit on shrinking: once the rendered width is under 200, further shrink steps
            // do nothing.
            if (ImageContent.ActualWidth < 200)
            {
                return;
            }
            // Each step removes 10% of the rendered size, for example a width of 1000 becomes 900.
            ImageContent.Width -= ImageContent.ActualWidth * 0.1;
            ImageContent.Height -= ImageContent.ActualHeight * 0.1;
            // Once either dimension no longer exceeds the area, the pan offset is cleared and the
            // move cursor goes back to an arrow.
            if (ImageContent.Width <= ImageAreaWidth ||
                ImageContent.Height <= ImageAreaHeight)
            {
                ImageContent.Margin = new Thickness(0);
                ImageContent.Cursor = Cursors.Arrow;
            }
        }

        void ZoomOut()
        {
            // Grows by 10% of the rendered size, for example 800 becomes 880. There is no upper
            // limit.
            ImageContent.Width += ImageContent.ActualWidth * 0.1;
            ImageContent.Height += ImageContent.ActualHeight * 0.1;
            if (ImageContent.Width > ImageAreaWidth ||
                ImageContent.Height > ImageAreaHeight)
            {
                ImageContent.Cursor = Cursors.SizeAll;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            Loaded -= OnLoaded;
            base.OnClosed(e);
        }

        void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel events on an image with no source are ignored, so an empty image is never
            // resized.
            if (((Image)sender).Source == null)
            {
                return;
            }

            // Scrolling forward (positive delta) enlarges the image and scrolling back shrinks it;
            // a zero delta does nothing.
            if (e.Delta > 0)
            {
                ZoomOut();
            }
            else if (e.Delta < 0)
            {
                ZoomIn();
            }
        }

        void OnPreviousItemOnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as ImageDisplayPageViewModel)?.PreviousItemCommand.Execute(null);
            // After the view model moves to another item, the fitted size is restored and the pan
            // is cleared so the new image starts unshifted.
            ImageContent.Width = ImageAreaWidth;
            ImageContent.Height = ImageAreaHeight;
            ImageContent.Margin = new Thickness(0);
        }

        void OnNextItemOnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as ImageDisplayPageViewModel)?.NextItemCommand.Execute(null);
            ImageContent.Width = ImageAreaWidth;
            ImageContent.Height = ImageAreaHeight;
            ImageContent.Margin = new Thickness(0);
        }

        void OnImageOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _holdPosition = Mouse.GetPosition(null);
            _mouseDown = true;
        }

        void OnImageOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = false;
        }

        void OnImageOnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_mouseDown)
            {
                return;
            }

            // Panning is refused while the image fits inside the area in both dimensions.
            if (ImageContent.Width <= ImageAreaWidth &&
                ImageContent.Height <= ImageAreaHeight)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // New margin is the old margin plus the mouse distance since the last step, for
            // example a hold at (100,100), a move to (110,95) and a margin of 0 give a margin of
            // (10,-5).
            var x = e.GetPosition(null).X - _holdPosition.X + ImageContent.Margin.Left;
            var y = e.GetPosition(null).Y - _holdPosition.Y + ImageContent.Margin.Top;
            ImageContent.Margin = new Thickness(x, y, 0, 0);
            _holdPosition = e.GetPosition(null);
        }

        void OnClickDownload(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new SaveFileDialog();
                // Default file name is a fixed prefix, the local time as yyyyMMddHHmmss, and the
                // millisecond count without padding, so 7 ms adds just "7".
                var filePath = "杏聆荟" + DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.Millisecond.ToString();
                dialog.DefaultExt = ".png";
                dialog.FileName = filePath;
                dialog.Filter = $"{TranslateHelper.Translate("Image")} (.png)|*.png";
                // ShowDialog returns a nullable bool, so comparing it with true treats a cancel
                // and a null result the same way.
                if (true == dialog.ShowDialog())
                {
                    // Nothing is saved, and no hint is shown, when the DataContext is not an
                    // ImageDisplayPageViewModel.
                    if (DataContext is ImageDisplayPageViewModel viewModel)
                    {
                        var uiManager = AppManager.Instance.GetManager<IUIManager>();
                        // The boolean result of the store call chooses which hint key is shown,
                        // success or failure.
                        var result = AppManager.Instance.GetManager<IPlatformManager>().ImageHelper.StoreImageToLocal(viewModel.CurrentItem.DisplayImage, dialog.FileName);
                        uiManager.ShowHintMessage(result ? "SaveImageSuccess" : "SaveImageFail");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or the save is logged under this method's name and
                // is not rethrown.
                Logger.WriteLineError($"{nameof(OnClickDownload)}{ex}");
            }
        }
    }
}
