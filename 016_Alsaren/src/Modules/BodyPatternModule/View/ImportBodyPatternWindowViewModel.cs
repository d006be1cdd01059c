/*
 * Lets the user choose a source directory, lists the body pattern image files found there as
 * selectable entries, and merges the selected files into a chosen category through the body
 * pattern service. Choosing a directory in the file browser rebuilds the list with every loaded
 * image preselected. Each selection change refreshes whether SelectAll, UnSelect and Import can
 * execute. Bulk updates run inside a ProcessingBreaker pause, during which UpdateCanExecutedState
 * returns without querying the commands for every single item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.BodyPatternModule.View
{
    public class ImportBodyPatternWindowViewModel : ModalUiViewModel
    {
        private readonly IBodyPatternService _bodyPatternService;
        /// <summary>
        /// Built with UpdateCanExecutedState as its callback; its Paused flag is what suppresses
        /// per-item refreshes during bulk changes.
        /// </summary>
        private readonly ProcessingBreaker _canExectuedUpdateBreaker;
        private string _destinationCategory;

        public ObservableCollection<ImageViewModel> BodyPatterns { get; private set; }

        public string DestinationCategory
        {
            get
            {
                return _destinationCategory;
            }
            set
            {
                if (_destinationCategory != value)
                {
                    // A value not among the service's categories falls back to the first category,
                    // or to null when there are none. For example, setting "Foo" when the
                    // categories are Head and Chest stores "Head". The inequality check compares
                    // against the requested value, not the stored one.
                    _destinationCategory = _bodyPatternService.Categories.Contains(value) ? value : _bodyPatternService.Categories.FirstOrDefault();
                    RaisePropertyChanged(() => DestinationCategory);
                }
            }
        }

        public FileBrowserViewModel FileBrowser { get; private set; }

        public ButtonCommand SelectAll { get; private set; }

        public ButtonCommand UnSelect { get; private set; }
        
        public ButtonCommand Import { get; private set; }

        public ImportBodyPatternWindowViewModel()
        {
            Cancel.Description = "Back";
            Import = new ButtonCommand("StartImport", OnExecuteStartImport, OnCanImportExecuted) { Description = "StartImport", Icon = IconEnum.Import };

            SelectAll = new ButtonCommand("SelectAll", OnSelectAllExecute, OnCanSelectAllExecuted)
            {
                IsEnabled = true,
                Description = "SelectAll",
                Icon = IconEnum.Selectall
            };

            UnSelect = new ButtonCommand("UnSelect", OnUnSelectExecuted, OnCanUnSelectExecuted)
            {
                IsEnabled = true,
                Description = "UnSelect",
                Icon = IconEnum.Unselect
            };

            BodyPatterns = new ObservableCollection<ImageViewModel>();
            // Without a service manager the constructor stops here, leaving the service,
            // FileBrowser and breaker null while the commands and the empty list exist.
            if (ServiceManager.Instance == null) return;

            _bodyPatternService = ServiceManager.Instance.GetService<IBodyPatternService>();
            FileBrowser = new FileBrowserViewModel(ServiceManager.Instance.GetService<IDeviceManager>(),OnSelectedDirectoryChanged)
                {
                    Description = "SelectSourcePath"
                };
            _canExectuedUpdateBreaker = new ProcessingBreaker(UpdateCanExecutedState);
        }

        public override void OnActive()
        {
            base.OnActive();
            FileBrowser.IsActive = true;
        }

        public override void OnDeActive()
        {
            base.OnDeActive();
            FileBrowser.IsActive = false;
        }

        /// <summary>
        /// The list is cleared first and new entries are built in a local list. Any exception is
        /// logged and leaves the list empty rather than partly filled. Files for which
        /// CreateImageViewModel returns null are skipped.
        /// </summary>
        private void OnSelectedDirectoryChanged(DirectoryInfo directory)
        {
            using (_canExectuedUpdateBreaker.PauseProcessing())
            {
                BodyPatterns.Clear();
                var images = new List<ImageViewModel>();
                try
                {
                    if (directory != null && directory.Exists)
                    {
                        var physicalImageFileInfos = _bodyPatternService.LoadBodyPatternImageFilesFromDirectory(directory);                       // load all files from selected source path.

                        foreach (var fileInfo in physicalImageFileInfos)
                        {
                            var imageViewModel = ImageViewModel.CreateImageViewModel(fileInfo, OnBodyPatternImageSelectionChanged);
                            if (imageViewModel != null)
                            {
                                images.Add(imageViewModel);                                                                                                     // add the image to list and build the imageviewmodel object to display UI.
                                // Preselecting fires the selection callback, which is ignored
                                // while the breaker is paused.
                                imageViewModel.IsSelected = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed load body pattern image for import! ex:{0}", ex);
                    images.Clear();
                }

                // All entries are added in one step after loading, so a failure never exposes a
                // half-loaded list.
                BodyPatterns.AddRange(images);
            }
        }

        private void OnBodyPatternImageSelectionChanged(ImageViewModel obj)
        {
            UpdateCanExecutedState();
        }

        private void OnExecuteStartImport(object e)
        {
            // Passes the FileInfo of each selected entry along with the current
            // DestinationCategory.
            _bodyPatternService.MergeBodyPatternInfos(DestinationCategory, BodyPatterns.Where(x => x.IsSelected).Select(x => x.FileInfo).ToList());
        }
        /// <summary>
        /// SelectAll is available only when at least one entry is unselected, and never for an
        /// empty list.
        /// </summary>
        private bool OnCanSelectAllExecuted(object arg)
        {
            if (BodyPatterns == null || BodyPatterns.Count == 0)
            {
                return false;
            }

            return BodyPatterns.Any(x => x.IsSelected == false);
        }

        /// <summary>
        /// Import needs at least one selected entry; an empty list gives false through Any.
        /// </summary>
        private bool OnCanImportExecuted(object arg)
        {
            if (BodyPatterns == null)
            {
                return false;
            }

            return BodyPatterns.Any(x => x.IsSelected);
        }
        private void OnSelectAllExecute(object e)
        {
            using (_canExectuedUpdateBreaker.PauseProcessing())
            {
                foreach (var bodyPattern in BodyPatterns)
                {
                    bodyPattern.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// UnSelect needs at least one selected entry, and an empty list returns false.
        /// </summary>
        private bool OnCanUnSelectExecuted(object arg)
        {
            if (BodyPatterns == null || BodyPatterns.Count == 0)
            {
                return false;
            }

            return BodyPatterns.Any(x => x.IsSelected);
        }

        private void OnUnSelectExecuted(object obj)
        {
            using (_canExectuedUpdateBreaker.PauseProcessing())
            {
                foreach (var bodyPattern in BodyPatterns)
                {
                    bodyPattern.IsSelected = false;
                }
            }
        }
        
        /// <summary>
        /// Returns early while a bulk operation holds the breaker paused; otherwise it asks all
        /// three commands to re-evaluate CanExecute.
        /// </summary>
        private void UpdateCanExecutedState()
        {
            if (_canExectuedUpdateBreaker.Paused)
            {
                return;
            }

            SelectAll.RaiseCanExecuteChanged();
            Import.RaiseCanExecuteChanged();
            UnSelect.RaiseCanExecuteChanged();
        }
    }
}
