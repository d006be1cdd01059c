/*
 * Save-image panel view model preloaded with one sample image: the clip image of a new exam for a
 * patient with a random Guid.
 */
using System.Collections.ObjectModel;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.Shell.ArchiveModule.DesignTimer
{
    public class DesignSaveImagePanelViewModel : SaveImagePanelViewModel
    {
        public DesignSaveImagePanelViewModel()
            : base(GenerateImages())
        {
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists.
        /// </summary>
        private static ObservableCollection<ViewModeImage> GenerateImages()
        {
            var images = new ObservableCollection<ViewModeImage>
                             {
                                 new ViewModeImage(new ExamInfo(new PatientInfo(System.Guid.NewGuid()), null).GetClipImage()),
                             };
            return images;
        }
    }
}
