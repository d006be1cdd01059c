/*
 * Keeps a storage panel's export state in step with which images in a shared collection are
 * selected. The constructor hooks PropertyChanged on every image already present and hooks
 * CollectionChanged on the collection itself, so images added later get hooked and removed ones
 * get unhooked. Any change to an image's IsSelected triggers the base panel's UpdateStatus. Saving
 * sends only the selected images' clip images to the archive service. UnRegisterEvent undoes the
 * collection hook and the per-image hooks.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.ViewExames
{
    public class SaveImagePanelViewModel : StoragePanelViewModel
    {
        #region FIELD
        protected readonly ObservableCollection<ViewModeImage> Images;
        #endregion#

        #region CONSTRUCTOR
        public SaveImagePanelViewModel(ObservableCollection<ViewModeImage> images)
        {
            Validator.CheckArgumentNotNull(images, "image");
            foreach (var image in images)
            {
                image.PropertyChanged += OnImagePropertyChanged;
            }
            images.CollectionChanged += OnImagesCollectionChanged;
            Images = images;
        }
        #endregion#

        #region PRIVATE METHOD

        /// <summary>
        /// Items arriving through NewItems gain the handler and items leaving through OldItems lose
        /// it, so per-image subscriptions follow collection membership.
        /// </summary>
        private void OnImagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ViewModeImage image in e.NewItems)
                {
                    image.PropertyChanged += OnImagePropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (ViewModeImage image in e.OldItems)
                {
                    image.PropertyChanged -= OnImagePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only IsSelected changes matter here, because export availability depends only on whether
        /// something is selected.
        /// </summary>
        private void OnImagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                UpdateStatus();
            }
        }

        protected override void StoreTo(StorageMedia storageMedia)
        {
            // Each selected wrapper contributes its underlying ClipImage, so unselected images are
            // never passed to the archive service.
            SaveItemGroup itemsGroup = new ImageItemGroup(Images.Where(x => x.IsSelected).Select(x => x.Image));
            ServiceManager.Instance.GetService<IArchiveService>().Save(itemsGroup, storageMedia);
        }

        protected override void OpenMoreExportWindow()
        {
            IArchiveService archiveService = ServiceManager.Instance.GetService<IArchiveService>();
            archiveService.ShowView("MoreTransferOptionWindow", Images);
        }

        /// <summary>
        /// Returns false for an empty collection as well as when nothing is selected.
        /// </summary>
        protected override bool IsExportItemsSelected()
        {
            return Images.Any(x => x.IsSelected);
        }

        /// <summary>
        /// Detaches the collection handler and every per-image handler; each image still in Images
        /// at call time is unhooked.
        /// </summary>
        protected void UnRegisterEvent()
        {
            Images.CollectionChanged -= OnImagesCollectionChanged;
            foreach (ViewModeImage image in Images)
            {
                image.PropertyChanged -= OnImagePropertyChanged;
            }
        }
        #endregion#
    }
}
