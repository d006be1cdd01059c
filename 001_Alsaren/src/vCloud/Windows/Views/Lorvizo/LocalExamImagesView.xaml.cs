/*
 * Exports the locally selected images from the click handler, synchronously on the UI thread.
 * After the view model validates the selection and the user picks a folder, the images are written
 * as JPEG files into a timestamped subfolder. The selection flags are cleared, the subfolder is
 * zipped next to itself and then deleted, and the button is restored. `_exportPath` blocks
 * repeated clicks while set and is cleared on success or on any exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Upgrade;
using vCloud.Windows.Utilities;
using UserControl = System.Windows.Controls.UserControl;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for LocalExamImagesView.xaml
    /// </summary>
    public partial class LocalExamImagesView : UserControl
    {
        /// <summary>
        /// Non-empty while an export runs; reset to empty when it finishes or fails.
        /// </summary>
        private string _exportPath;
        private const string FileFolder = "FenritorImage";
        public LocalExamImagesView()
        {
            InitializeComponent();
        }

        private void ImageSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks while an export is still in progress.
            if (!string.IsNullOrEmpty(_exportPath))
                return;

            if (DataContext is LocalExamImagesViewModel viewModel)
            {
                // The view model decides whether the selection can be exported; nothing happens if
                // it refuses.
                if (!viewModel.ValidateData())
                {
                    return;
                }
                try
                {
                    var folderBrowser = new FolderBrowserDialog();
                    var result = folderBrowser.ShowDialog();
                    // Cancelling the dialog changes nothing, so `_exportPath` stays empty.
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        ImageSaveButton.Content = TranslateHelper.Translate("LogExporting");
                        ImageSaveButton.IsEnabled = false;
                        _exportPath = folderBrowser.SelectedPath;
                        // 创建子目录，来向其中导出图片
                        string exportFolder = Path.Combine(_exportPath, $"FenritorImage_{DateTime.Now:yyyy-MM-dd-HHmmss}");
                        // The folder name has a second-resolution timestamp, so an export in the
                        // same second to the same place reuses the name and the old folder is
                        // removed first.
                        if (Directory.Exists(exportFolder))
                            DeleteTempFiles(exportFolder);
                        Directory.CreateDirectory(exportFolder);

                        // Only `SelectedImages` are written; afterwards the flags of all images
                        // are reset.
                        DatToMpeg4Converter.WriteByteToJpeg(viewModel.SelectedImages, exportFolder);
                        foreach (var image in viewModel?.Images)
                        {
                            image.IsSelected = false;
                        }

                        string zipName = $"{exportFolder}.zip";
                        if (File.Exists(zipName))
                            File.Delete(zipName);
                        // Any existing zip of the same name is deleted first, and the temporary
                        // folder is removed after zipping so only the archive remains.
                        ZipHelper.Zips(exportFolder, zipName);
                        DeleteTempFiles(exportFolder);

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ImageSaveButton.Content = TranslateHelper.Translate("Export");
                            ImageSaveButton.IsEnabled = true;
                            var uiManager = AppManager.Instance.GetManager<IUIManager>();
                            uiManager.ShowHintMessage(TranslateHelper.Translate("ExportSuccess"));
                            _exportPath = string.Empty;
                        }));
                    }
                }
                catch (Exception exception)
                {
                    // Any failure in dialog, file or zip steps restores the button, clears the
                    // path and shows the exception message as a hint.
                    ImageSaveButton.Content = TranslateHelper.Translate("Export");
                    ImageSaveButton.IsEnabled = true;
                    _exportPath = string.Empty;
                    Alsaren.IUS.Common.Log.Logger.WriteLineError($"Exception happened while exporting images{exception}");
                    AppManager.Instance.GetManager<IUIManager>()?.ShowHintMessage(exception.Message);
                }
            }
        }

        /// <summary>
        /// Removes top-level files and then the folder; subfolders make `Directory.Delete` throw,
        /// which is logged and returns false.
        /// </summary>
        private bool DeleteTempFiles(string tempPath)
        {
            try
            {
                var files = Directory.GetFiles(tempPath);
                foreach (var f in files)
                {
                    File.Delete(f);
                }

                Directory.Delete(tempPath);
                return true;
            }
            catch (Exception exception)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"Exception happened while delte temp files{exception}");
                return false;
            }
        }
    }
}
