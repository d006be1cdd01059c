/*
 * Shows the working folders of the application's current mode as a list of folder view models and
 * keeps the selected folder in step with the mode in both directions, matching folders by Name.
 * After construction, Load must be called to build the list and subscribe to the mode's folder,
 * selection and move events. UnLoad removes those subscriptions. Folder view models are added and
 * removed in response to mode events rather than rebuilt, so their order is changed only through
 * the move event.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigModePanelVM : ConfigPanelBaseVM
    {
        /// <summary>
        /// Taken from the application once, in the constructor. When it is null, Load and UnLoad do
        /// nothing and return false.
        /// </summary>
        private readonly ConfigMode _mode;
        private ObservableCollection<ConfigFolderVM> _folders;
        private ConfigFolderVM _selectedFolder;
        private bool _showFoldersHeader;

        public ObservableCollection<ConfigFolderVM> Folders
        {
            get
            {
                return _folders;
            }

            set
            {
                if (_folders != value)
                {
                    _folders = value;
                    RaisePropertyChanged(() => Folders);
                }
            }
        }

        public ConfigFolderVM SelectedFolder
        {
            get
            {
                return _selectedFolder;
            }

            // A UI selection is written back to the mode by name, and the window then updates its
            // select and unselect buttons. Setting null leaves the mode's selection as it was.
            set
            {
                if (_selectedFolder != value)
                {
                    _selectedFolder = value;
                    RaisePropertyChanged(() => SelectedFolder);

                    if (_selectedFolder != null)
                    {
                        // If no working folder has that name, the mode's selection becomes null.
                        _mode.SelectedFolder = _mode.WorkingFolders.FirstOrDefault(x => x.Name == _selectedFolder.Name);
                    }

                    ConfigWindow.UpdateSelectAndUnselectButtonState();
                }
            }
        }

        public bool ShowFoldersHeader
        {
            get
            {
                return _showFoldersHeader;
            }

            private set
            {
                if (_showFoldersHeader != value)
                {
                    _showFoldersHeader = value;
                    RaisePropertyChanged(() => ShowFoldersHeader);
                }
            }
        }

        public ICommand SelectFolderCommand { get; private set; }

        public ConfigModePanelVM(string id, MeasureConfigWindowVM parent)
            : base(id, parent)
        {
            // A null parent is rejected by the base constructor. The application must also be
            // present because the mode is read from it.
            if (parent.Application == null)
            {
                throw new ArgumentNullException("parent.Application");
            }

            SelectFolderCommand = new Command("SelectFolder", OnSelectFolderCommandExecute);
            _mode = parent.Application.CurrentMode;
            _folders = new ObservableCollection<ConfigFolderVM>();
        }

        public override bool Load()
        {
            var isSuccess = true;
            if (_mode == null)
            {
                return false;
            }

            // The folder header is shown only when there are two or more working folders.
            ShowFoldersHeader = _mode.WorkingFolders.Count() > 1;
            // The initial view models are built by the same handler that later processes changes,
            // with the current working folders as its list, so the first load and later additions
            // create folders the same way.
            OnWorkingFoldersChanged(this, new CollectionChangedArgs<ConfigFolder>(null, _mode.WorkingFolders.ToList()));
            _mode.WorkingFoldersChanged += OnWorkingFoldersChanged;
            _mode.SelectedFolderChanged += OnSelectedFolderChanged;
            _mode.ItemMoved += OnItemMoved;

            // Every folder is loaded, but a single failure makes the whole Load return false.
            foreach (var folderVM in _folders)
            {
                if (!folderVM.Load())
                {
                    isSuccess = false;
                }
            }

            if (_mode.SelectedFolder != null)
            {
                // Set through the backing field so that the selection is not written back to the
                // mode and the button update is not triggered during load.
                _selectedFolder = _folders.FirstOrDefault(x => x.Name == _mode.SelectedFolder.Name);
            }

            return isSuccess;
        }

        public override bool UnLoad()
        {
            if (_mode == null)
            {
                return false;
            }

            var isSuccess = true;
            _mode.WorkingFoldersChanged -= OnWorkingFoldersChanged;
            _mode.SelectedFolderChanged -= OnSelectedFolderChanged;
            _mode.ItemMoved -= OnItemMoved;
            // Detaches the handlers first, then unloads every folder even after one of them fails.
            foreach (var folderVM in _folders)
            {
                if (!folderVM.UnLoad())
                {
                    isSuccess = false;
                }
            }

            return isSuccess;
        }

        private void OnSelectFolderCommandExecute(object param)
        {
            var folderVM = param as ConfigFolderVM;
            if (folderVM != null)
            {
                SelectedFolder = folderVM;
            }
        }

        /// <summary>
        /// Matches by Name. Removals are handled before additions, an added name that already has a
        /// view model is skipped, and new folders are appended at the end.
        /// </summary>
        private void OnWorkingFoldersChanged(object sender, CollectionChangedArgs<ConfigFolder> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                var itemVM = _folders.FirstOrDefault(x => x.Name == removedItem.Name);
                if (itemVM != null)
                {
                    _folders.Remove(itemVM);
                }
            }

            foreach (var addedItem in e.AddedItems)
            {
                var itemVM = _folders.FirstOrDefault(x => x.Name == addedItem.Name);
                if (itemVM == null)
                {
                    itemVM = new ConfigFolderVM(addedItem, ConfigWindow);
                    itemVM.Load();

                    _folders.Add(itemVM); // 添加新的Folder
                }
            }

            ShowFoldersHeader = _mode.WorkingFolders.Count() > 1;
        }

        /// <summary>
        /// When the mode has a selection, the backing field is set and the notification is raised
        /// by hand, so the setter does not write the value back to the mode. If no folder view
        /// model has that name, the selection becomes null.
        /// </summary>
        private void OnSelectedFolderChanged(object sender, EventArgs args)
        {
            if (_mode.SelectedFolder != null)
            {
                _selectedFolder = _folders.FirstOrDefault(x => x.Name == _mode.SelectedFolder.Name);
                RaisePropertyChanged(() => SelectedFolder);
            }
            else
            {
                SelectedFolder = null;
            }
        }

        /// <summary>
        /// The folder is found by name and moved from its current position to the index the mode
        /// reports.
        /// </summary>
        private void OnItemMoved(object sender, ItemIndexChangedEventArgs args)
        {
            if (args != null)
            {
                var item = _folders.FirstOrDefault(x => x.Name == args.Name);
                if (item != null)
                {
                    var oldIndex = _folders.IndexOf(item);
                    _folders.Move(oldIndex, args.NewIndex);
                }
            }
        }
    }
}
