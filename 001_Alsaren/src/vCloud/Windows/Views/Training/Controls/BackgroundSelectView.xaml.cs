/*
 * Code-behind for a background picker. Clicking the browse element opens a multi-select image file
 * dialog, passes every chosen path to the BackgroundImageSettingViewModel in DataContext, and then
 * selects an image.
 */
using Microsoft.Win32;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Views.Training.Controls
{
    /// <summary>
    /// Interaction logic for BackgroundSelectView.xaml
    /// </summary>
    public partial class BackgroundSelectView : UserControl
    {
        public BackgroundSelectView()
        {
            this.InitializeComponent();
        }

        private void OnBrowseImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = TranslateHelper.Translate("ImageMessage") + "|*.bmp;*.jpg;*.png;*.jpeg;",
                Multiselect = true
            };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true goes on. Cancelling or
            // closing the dialog leaves the view model untouched.
            if (result == true)
            {
                var vm = this.DataContext as BackgroundImageSettingViewModel;
                if (vm != null)
                {
                    foreach (var fileName in dialog.FileNames)
                    {
                        vm.AddBackgroundImage(fileName);
                    }
                    // Runs after all files are added. It selects the last entry of Images, or null
                    // if the collection is empty.
                    vm.SelectedImage = vm.Images.LastOrDefault();
                }
            }
        }
    }
}
