using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Written from its caller (BackgroundSelectView): the background images to choose from, by
    /// file path, and the one chosen. Nothing in the client creates one yet.
    /// </summary>
    public class BackgroundImageSettingViewModel : ViewModel
    {
        private string _selectedImage;

        public ObservableCollection<string> Images { get; } = new ObservableCollection<string>();

        public string SelectedImage
        {
            get => _selectedImage;
            set
            {
                if (_selectedImage == value) return;
                _selectedImage = value;
                OnPropertyChanged(() => SelectedImage);
            }
        }

        public void AddBackgroundImage(string fileName)
        {
            Images.Add(fileName);
        }
    }
}
