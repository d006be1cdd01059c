/*
 * Exports local diagnosis stills and videos held by the LocalDiagnosisImagesViewModel found in
 * DataContext. A single export needs both a view-model selection and a list selection. Stills are
 * decoded from their byte arrays with System.Drawing and re-encoded as JPEG, while videos are
 * handed to VideoExportHelper with an .mp4 target. Bulk export asks for one base path, numbers
 * each still from 1 and passes the next number on to the video export.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using vCloud.Windows.Helpers;
// using VideoPlayer; (declared by no version; nothing used from it)
// using VideoDecodeHelper; (declared by no version; nothing used from it)
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// LocalImagesView.xaml 的交互逻辑
    /// </summary>

    public partial class LocalImagesView : UserControl
    {

        public LocalImagesView()
        {
            InitializeComponent();
        }

        private void SaveImage_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is LocalDiagnosisImagesViewModel localDiagnosisImagesViewModel)
            {
                // Both the view model's SelectImage and the list's SelectedItem must be set; if
                // either is null the user gets the UnassignedFile prompt.
                if (localDiagnosisImagesViewModel.SelectImage != null && LocalExamImageList.SelectedItem != null)
                {
                    if (localDiagnosisImagesViewModel.SelectImage.IsVideo)
                    {
                        // The video comes from the view model's Url, not from the selected item's
                        // bytes.
                        VideoExportHelper exportVideoHelper = new VideoExportHelper(localDiagnosisImagesViewModel.Url);
                        System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                        dialog.Filter = "Files (*.mp4)|*.mp4";
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            exportVideoHelper.ExportOneVideo(dialog.FileName);
                        }
                    }
                    else
                    {
                        SaveCurrentImage(localDiagnosisImagesViewModel.SelectImage);
                    }
                }
                else
                {
                    AppManager.Instance.GetManager<IUIManager>().ShowMessageBox("Prompt", "UnassignedFile");
                }
            }
        }
        /// <summary>
        /// 保存当前图像
        /// </summary>
        public void SaveCurrentImage(ConsultationRecordImageViewModel consultationRecordImageViewModel)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // The dialog suggests the image Id as file name, and the chosen path is written as
            // JPEG whatever format the bytes were in.
            saveFileDialog.FileName = consultationRecordImageViewModel.Id;
            saveFileDialog.Filter = "jpg文件(*.jpg)|*.jpg";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var stream = new MemoryStream(consultationRecordImageViewModel.ImageBytes);
                System.Drawing.Image im = System.Drawing.Image.FromStream(stream);
                im.Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                // The success prompt goes through Dispatcher.Invoke, which also runs synchronously
                // when already on the UI thread.
                this.Dispatcher.Invoke(new Action(() => {
                    uiManager.ShowMessageBox("Prompt", "SuccessExportFile");
                }));
            }
        }

        private void SaveAllImage_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is LocalDiagnosisImagesViewModel localDiagnosisImagesViewModel)
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                // Running suffix shared by stills and videos: after the loop it holds one more
                // than the number of stills written.
                int i = 1;
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var imgs = localDiagnosisImagesViewModel.Images.Where(c => !c.IsVideo);
                    // When there are neither stills nor videos, nothing at all is exported.
                    if (imgs.Any() || localDiagnosisImagesViewModel.Images.Any(c => c.IsVideo))
                    {
                        foreach (var img in imgs)
                        {
                            var stream = new MemoryStream(img.ImageBytes);
                            System.Drawing.Image im = System.Drawing.Image.FromStream(stream);
                            // Any extension the user typed is dropped before the counter is
                            // appended, so choosing case.jpg with two stills writes case1.jpg and
                            // case2.jpg.
                            string baseName = System.IO.Path.ChangeExtension(saveFileDialog.FileName, null);
                            im.Save(baseName + i.ToString() + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                            i++;
                        }
                        var videoImgs = localDiagnosisImagesViewModel.Images.Where(c => c.IsVideo);
                        if (videoImgs.Any())
                        {
                            VideoExportHelper exportVideoHelper = new VideoExportHelper(localDiagnosisImagesViewModel);   
                            // All videos go to a single call with the raw dialog path plus .mp4
                            // and the next counter value, 3 in the two-still example.
                            exportVideoHelper.ExportVideoAll(saveFileDialog.FileName+".mp4",i);
                        }


                        // The success prompt is shown here only when there were no videos to
                        // export.
                        if (!videoImgs.Any())
                        {
                            var uiManager = AppManager.Instance.GetManager<IUIManager>();
                            this.Dispatcher.Invoke(new Action(() => {
                                uiManager.ShowMessageBox("Prompt", "SuccessExportFile");
                            }));
                        }
                    }
                    
                }
            }
        }
    }
}
