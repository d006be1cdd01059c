/*
 * Saves a snapshot of the carotid measurement view as a stored exam image when the save button is
 * clicked. The click handler renders the measure grid of the enclosing Carotid3DDisplayPanel to a
 * bitmap and encodes it as PNG. It tags the image with the current exam's record id, exam id and
 * scan type, then stores it through the local exam image manager. When the comment menu's delete
 * mode is checked, its command runs once before the capture and once after it. Any exception
 * during capture or storage is reported as a failed-save hint.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels;
using vCloud.Windows.Helpers;
using Alsaren.Infrastructure.Utilities;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    /// <summary>
    /// MeasureOperatorButton.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureOperatorButton : UserControl
    {
        public MeasureOperatorButton()
        {
            InitializeComponent();
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            try
            {
                var imageBytes = GenerateBmpFromSnapshotWindow();
                var localExamImageManager = AppManager.Instance.GetManager<ILocalExamImageManager>();
                var carotidManager = AppManager.Instance.GetManager<ICarotidManager>();
                var examId = carotidManager.CurrentExamData.ExamRecordId;
                var imageExamId = carotidManager.CurrentExamData.Id;
                // The scan type string is null when CarotidInfo is null, and is stored that way.
                var carotidScanType = carotidManager.CurrentExamData.CarotidInfo?.CarotidScanType.ToString();
                localExamImageManager.Store(new LocalExamImage(imageBytes, examId, imageExamId, carotidScanType));
                uiManager.ShowHintMessage(TranslateHelper.Translate("SaveOk"));
            }
            catch (Exception)
            {
                // Any exception from capture, encoding or storing is swallowed here and only shown
                // to the user as a hint.
                uiManager.ShowHintMessage(TranslateHelper.Translate("SaveFailed"));
            }
        }

        private byte[] GenerateBmpFromSnapshotWindow()
        {
            // The control must sit inside a Carotid3DDisplayPanel whose DataContext is a
            // Carotid3DDisplayPanelViewModel, because the cast below depends on it.
            var carotid3DDisplayPanel = UIHelper.FindVisualParent<Carotid3DDisplayPanel>(this);
            var flag = false;
            var carotid3DDisplayPanelViewModel = (Carotid3DDisplayPanelViewModel) carotid3DDisplayPanel.DataContext;
            
            // flag records that the delete-mode command ran before the capture, so it is run a
            // second time after rendering.
            if (carotid3DDisplayPanelViewModel.Menus.CommentMenu.DeleteMode.IsChecked)
            {
                flag = true;
                carotid3DDisplayPanelViewModel.Menus.CommentMenu.DeleteMode.Execute(null);
            }
            var measureGrid = UIHelper.FindVisualChild<Grid>(carotid3DDisplayPanel.MeasureDisplayPanel);
            // The bitmap size is the grid's actual size truncated to whole pixels at 96 DPI, one
            // pixel per device-independent unit. For example, 640.7×480.2 gives 640×480.
            var bmp = new RenderTargetBitmap((int) measureGrid.ActualWidth, (int) measureGrid.ActualHeight, 96d, 96d,
                System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(measureGrid);
            // Freezing makes the bitmap immutable before it is handed to the encoder.
            bmp.Freeze();
            if (flag)
            {
                carotid3DDisplayPanelViewModel.Menus.CommentMenu.DeleteMode.Execute(null);
            }
            return GetImageBytes(bmp);
        }

        /// <summary>
        /// Encodes the bitmap as a single-frame PNG in an in-memory stream and returns the stream's
        /// bytes.
        /// </summary>
        private byte[] GetImageBytes(BitmapSource image)
        {
            var bmpBitmapEncoder = new PngBitmapEncoder();
            var newFrame = BitmapFrame.Create(image);
            bmpBitmapEncoder.Frames.Add(newFrame);
            using (var memStream = new MemoryStream())
            {
                bmpBitmapEncoder.Save(memStream);
                return memStream.ToArray();
            }
        }
    }
}
