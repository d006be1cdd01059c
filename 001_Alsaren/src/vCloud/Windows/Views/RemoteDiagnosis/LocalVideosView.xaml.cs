/*
 * Exports the selected local diagnosis video from the LocalDiagnosisVideosViewModel in DataContext
 * to an .mp4 path the user picks through a Windows Forms save dialog. The export uses a
 * VideoExportHelper built from the view model's Url.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Helpers;
// using VideoDecodeHelper; (declared by no version; nothing used from it)
// using VideoPlayer; (declared by no version; nothing used from it)
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// LocalVideosView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalVideosView : UserControl
    {

        public LocalVideosView()
        {
            InitializeComponent();
        }

        private void SaveImage_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is LocalDiagnosisVideosViewModel localDiagnosisVideosViewModel)
            {
                // If the selected video, its Url or the list selection is null, the export stops
                // with the UnassignedFile prompt, shown through the dispatcher.
                if(localDiagnosisVideosViewModel.SelectVideo==null||localDiagnosisVideosViewModel.Url == null|| VideosList.SelectedItem==null)
                {
                    var uiManager = AppManager.Instance.GetManager<IUIManager>();
                    this.Dispatcher.Invoke(new Action(() => {
                        uiManager.ShowMessageBox("Prompt", "UnassignedFile");
                    }));
                    return;
                }
                // The helper is created before the dialog, so it exists even when the user
                // cancels; the export itself happens only on OK.
                VideoExportHelper exportVideoHelper = new VideoExportHelper(localDiagnosisVideosViewModel.Url);
                System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Filter = "Files (*.mp4)|*.mp4";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    exportVideoHelper.ExportOneVideo(dialog.FileName);
                }
            }
        }

        private void SaveAllVideo_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is LocalDiagnosisVideosViewModel localDiagnosisVideosViewModel)
            {
            }
        }
    }
}
