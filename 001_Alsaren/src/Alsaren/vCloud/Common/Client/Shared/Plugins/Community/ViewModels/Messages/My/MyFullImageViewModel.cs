/*
 * Full-size image view for a picture already on disk. The constructor reads the whole file at
 * imagePath into DisplayImage at once, so IsLoading is always false and there is no download step.
 */
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    internal class MyFullImageViewModel : ViewModel, IFullImageViewModel
    {
        public byte[] DisplayImage { get; }

        public bool IsLoading { get; }

        public MyFullImageViewModel(string imagePath)
        {
            IsLoading = false;

            // A missing file leaves DisplayImage null rather than throwing.
            if (File.Exists(imagePath))
            {
                DisplayImage = File.ReadAllBytes(imagePath);
            }
        }
    }
}
