/*
 * Backs the tab of local exam images. Images starts empty and is filled only from the local image
 * manager's LocalExamImageCollectionChanged events, applied on the main dispatcher, until Dispose
 * detaches the handler. Users mark images through IsSelected, which SelectedImages and
 * ValidateData read. A double-click opens a single image on its own page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class LocalExamImagesViewModel : TabItemViewModel
    {
        readonly ILocalExamImageManager _localExamImageManager;
        readonly IPlatformManager _platformManager;

        public ObservableCollection<LocalExamImage> Images { get; }

        /// <summary>
        /// The images the export writes (LocalExamImagesView): those the user selected.
        /// </summary>
        public List<LocalExamImage> SelectedImages => Images.Where(x => x.IsSelected).ToList();

        public ICommand DoubleClickImageCommand { get; }

        public LocalExamImagesViewModel() : base("LoadingLocalImages")
        {
            Description = "Local";

            Images = new ObservableCollection<LocalExamImage>();

            DoubleClickImageCommand = new RelayCommand(OnExecuteDoubleClickImage);

            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _localExamImageManager = AppManager.Instance.GetManager<ILocalExamImageManager>();
            _localExamImageManager.LocalExamImageCollectionChanged += OnLocalExamImageCollectionChanged;
        }

        private async void OnExecuteDoubleClickImage(object o)
        {
            try
            {
                IsBusy = true;

                // A parameter that is not a LocalExamImage opens nothing, and IsBusy is still
                // reset in finally.
                var image = o as LocalExamImage;
                if (image != null)
                {
                    // The page receives only the image bytes, not the LocalExamImage itself.
                    var viewModel = new LocalExamImagePageViewModel(image.ImageBytes);
                    var uiManager = AppManager.Instance.GetManager<IUIManager>();
                    await uiManager.ShowPageAsync<ILocalExamImagePageViewModel>(viewModel, false, false);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show local exam image page ex :{ex}");

            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnLocalExamImageCollectionChanged(object sender, CollectionChangedArgs<LocalExamImage> args)
        {
            // Removals are applied before additions, so an event that removes and re-adds the same
            // Id ends with the newly added item.
            if (args.RemovedItems != null)
            {
                foreach (var item in args.RemovedItems)
                {
                    // Items are matched by Id, not by reference; an Id not in the list is skipped.
                    var existItem = Images.FirstOrDefault(x => x.Id == item.Id);
                    if (existItem != null)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            Images.Remove(existItem);
                        });
                    }
                }
            }
            if (args.AddedItems != null)
            {
                foreach (var item in args.AddedItems)
                {
                    // WorkSheetImage and ObGraphImage items never enter this tab's list.
                    if (item is WorkSheetImage || item is ObGraphImage)
                    {
                        continue;
                    }
                    var image = Images.FirstOrDefault(x => x.Id == item.Id);
                    // An Id already present is not added again, so repeated notifications do not
                    // duplicate rows.
                    if (image == null)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            Images.Add(item);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Written from its caller (LocalExamImagesView's export): true when an image is selected;
        /// otherwise a hint asks for one.
        /// </summary>
        public bool ValidateData()
        {
            if (Images.Any(x => x.IsSelected))
            {
                return true;
            }
            AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("SelectOneExamData");
            return false;
        }

        public override void Dispose()
        {
            // Without this, the manager's event keeps a reference to this view model and its
            // handler keeps changing Images.
            _localExamImageManager.LocalExamImageCollectionChanged -= OnLocalExamImageCollectionChanged;
        }
    }
}
