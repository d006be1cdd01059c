/*
 * Lists the folders of the configuration mode that was selected when the panel was created, and
 * mirrors changes to those folders and to the mode's default folder. Load clears the list,
 * attaches the FoldersChanged and DefaultFolderChanged handlers, and replays every current folder
 * as an addition. Each folder becomes a FolderVM that writes working-folder changes back to the
 * mode. A drag-and-drop command forwards item reordering to the mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Modules.MeasureModule.Config;

namespace Alsaren.Modules.MeasureModule.View.Config
{
    public class ConfigFoldersPanelVM : ConfigPanelBaseVM
    {
        private IList<FolderVM> _folders;
        /// <summary>
        /// Captured once from parent.SelectedMode. If the parent later switches mode, this panel
        /// still follows the mode it started with.
        /// </summary>
        private readonly ConfigMode _mode;
        private FolderVM _selectedFolder;

        public IList<FolderVM> Folders
        {
            get { return _folders; }
            private set
            {
                if (_folders != value)
                {
                    _folders = value;
                    this.RaisePropertyChanged(() => Folders);
                }
            }
        }

        public FolderVM SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                if (_selectedFolder != value)
                {
                    _selectedFolder = value;
                    this.RaisePropertyChanged(() => SelectedFolder);
                }
            }
        }

        public Command ItemDroppedCommand { get; private set; }

        public ConfigFoldersPanelVM(string id, MeasureConfigWindowVM parent)
            : base(id, parent)
        {
            this._mode = parent.SelectedMode;
            this._folders = new ObservableCollection<FolderVM>();
            this.ItemDroppedCommand = new Command("ItemDropped", this.OnItemDroppedCommandExecuted);
        }

        public override bool Load()
        {
            // The handlers are detached before they are attached again, so calling Load more than
            // once never subscribes them twice.
            _mode.FoldersChanged -= OnFoldersChanged;
            _mode.DefaultFolderChanged -= OnDefaultFolderChanged;
            _folders.Clear();
            _mode.FoldersChanged += OnFoldersChanged;
            _mode.DefaultFolderChanged += OnDefaultFolderChanged;

            OnFoldersChanged(
                this,
                new CollectionChangedArgs<ConfigFolder>(null, _mode.Folders.ToList()));
            this.RaisePropertyChanged(() => Folders);
            return true;
        }


        public override bool UnLoad()
        {
            _mode.FoldersChanged -= OnFoldersChanged;
            _mode.DefaultFolderChanged -= OnDefaultFolderChanged;
            return true;
        }

        /// <summary>
        /// Folder view models are matched to removed folders by reference. Each added folder always
        /// gets a new FolderVM.
        /// </summary>
        private void OnFoldersChanged(object sender, CollectionChangedArgs<ConfigFolder> args)
        {
            foreach (ConfigFolder folder in args.RemovedItems)
            {
                var found = _folders.FirstOrDefault(x => x.Folder == folder);
                if (found != null)
                {
                    _folders.Remove(found);
                }
            }

            foreach (ConfigFolder folder in args.AddedItems)
            {
                var folderVM = new FolderVM(folder, _mode, this);
                _folders.Add(folderVM);
            }
            this.RaisePropertyChanged(() => Folders);
        }

        /// <summary>
        /// At most one folder keeps the default flag. The first flagged folder is cleared, and then
        /// the folder matching _mode.DefaultFolder is flagged.
        /// </summary>
        private void OnDefaultFolderChanged(object sender, EventArgs e)
        {
            var oldDefaultFolder = _folders.FirstOrDefault(x => x.IsDefault);
            if (oldDefaultFolder != null)
            {
                oldDefaultFolder.IsDefault = false;
            }
            var newDefaultFolder = _folders.FirstOrDefault(x => x.Folder == _mode.DefaultFolder);
            if (newDefaultFolder != null)
            {
                newDefaultFolder.IsDefault = true;
                if (!newDefaultFolder.IsWorking)
                {
                    // Setting IsWorking through the property also calls _mode.AddWorkingFolder, so
                    // the default folder is always a working folder.
                    newDefaultFolder.IsWorking = true;
                }
            }
        }

        /// <summary>
        /// A drop is forwarded only when both indices are non-negative and they differ. For
        /// example, a drag from index 3 to index 1 calls MoveItem(3, 1), while a drop back onto
        /// index 3 does nothing.
        /// </summary>
        private void OnItemDroppedCommandExecuted(object obj)
        {
            var eventArg = obj as ItemDroppedEventArgs;
            if (eventArg != null &&
                eventArg.CurrentIndex >= 0 && eventArg.PreviousIndex >= 0 &&
                eventArg.CurrentIndex != eventArg.PreviousIndex)
            {
                _mode.MoveItem(eventArg.PreviousIndex, eventArg.CurrentIndex);
            }
        }
    }
}
