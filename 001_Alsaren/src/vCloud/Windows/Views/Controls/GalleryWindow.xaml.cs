using System.Windows;
using Microsoft.Win32;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// Page shown for IGalleryPageViewModel: the pictures picked from the disk (one, or several when the page
    /// allows it) are the page's selected paths, handed on with its OK command.
    /// </summary>
    public partial class GalleryWindow : ModalWindow
    {
        public GalleryWindow() : base(true)
        {
            InitializeComponent();
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            if (!(ViewModel is IGalleryPageViewModel gallery))
            {
                return;
            }
            var dialog = new OpenFileDialog
            {
                Filter = $"{TranslateHelper.Translate("Images")}|*.png;*.jpg;*.jpeg;*.bmp",
                Multiselect = gallery.IsMultiPick
            };
            if (dialog.ShowDialog(this) == true)
            {
                gallery.SelectedImagePaths.Clear();
                gallery.SelectedImagePaths.AddRange(dialog.FileNames);
                ImageList.Items.Refresh();
            }
        }
    }
}
