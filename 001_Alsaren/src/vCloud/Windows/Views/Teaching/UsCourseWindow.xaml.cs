/*
 * Opens a course window where the user picks a poster image. The file dialog lists only png, jpg
 * and jpeg files and allows one selection. A file over the size limit shows a translated hint and
 * is rejected. Otherwise its path is stored in the view model's Poster. Cancelling the dialog
 * changes nothing.
 */
using System.Windows;
using Microsoft.Win32;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// UsCourseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UsCourseWindow
    {
        public UsCourseWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            if (ViewModel is UsCoursePageViewModel vm)
            {
                System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog()
                {
                    Filter = $"{TranslateHelper.Translate("ImageMessage")}|*.png;*.jpg;*.jpeg",
                    Multiselect = false,
                };

                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The limit 2 goes both to the size check and into the hint text, so the two
                    // must change together.
                    if (FileHelper.HasExceededMaxFileSize(fileDialog.FileName, 2))
                    {
                        AppManager.Instance.GetManager<IUIManager>()?.ShowHintMessage($"{string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), 2)}");
                        return;
                    }
                    vm.Poster = fileDialog.FileName;
                }
            }

        }
    }

}
