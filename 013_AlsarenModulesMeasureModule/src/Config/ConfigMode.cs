/*
 * Builds the folder configuration for one measure mode and keeps it in step with the mode's
 * parameters. At construction each available folder is wrapped in a ConfigFolder. Folders named in
 * the semicolon-separated working-folders parameter form the ordered working list, and the full
 * folder list holds those first, then the rest. The default folder is looked up from its own
 * parameter. The selected folder starts as the mode's current folder if that is a working folder,
 * and otherwise as the default. Adding, removing or moving working folders rewrites the
 * working-folders parameter, and setting DefaultFolder writes its name back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigMode : INamedObject<string>
    {
        private ConfigFolder _defaultFolder;
        private readonly NamedList<ConfigFolder> _folders;
        private readonly NamedList<ConfigFolder> _workingFolders;

        private readonly MeasureMode _measureMode;
        /// <summary>
        /// These parameters are kept from Initialize so later edits can write back into them.
        /// Either may be null when the mode lacks that key, and then write-back is skipped.
        /// </summary>
        private MeasureParam _defaultFolderParam;
        private MeasureParam _workingFoldersParam;
        private ConfigFolder _selectedFolder;

        public event EventHandler<CollectionChangedArgs<ConfigFolder>> FoldersChanged;

        public event EventHandler<CollectionChangedArgs<ConfigFolder>> WorkingFoldersChanged; 
        public event EventHandler DefaultFolderChanged;
        public event EventHandler SelectedFolderChanged;

        public event EventHandler<ItemIndexChangedEventArgs> ItemMoved;

        public ConfigFolder DefaultFolder
        {
            get { return _defaultFolder; }
            set
            {
                if (_defaultFolder != value)
                {
                    // Setting null changes the field and raises the event, but leaves the
                    // parameter's old name in place.
                    _defaultFolder = value;

                    if (_defaultFolderParam != null && value != null)
                    {
                        _defaultFolderParam.Value = value.Name;
                    }

                    var handler = DefaultFolderChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        public ConfigFolder SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                if (_selectedFolder != value)
                {
                    _selectedFolder = value;
                    RaiseSelectedFolderChanged();
                }
            }
        }

        public INamedList<ConfigFolder> Folders
        {
            get { return _folders; }
        }

        public INamedList<ConfigFolder> WorkingFolders
        {
            get { return _workingFolders; }
        }

        public string Name
        {
            get { return _measureMode.ModeType; }
        }

        public ConfigMode(MeasureMode measureMode)
        {
            if (measureMode == null)
                throw new ArgumentNullException();
            _measureMode = measureMode;

            // Each list's change callback forwards to the matching public event, FoldersChanged or
            // WorkingFoldersChanged.
            _folders = new NamedList<ConfigFolder>(OnFolderCollectionChanged);
            _workingFolders = new NamedList<ConfigFolder>(OnWorkingFolderCollectionChanged);
            Initialize();
        }

        private void Initialize()
        {
            IList<ConfigFolder> allWorkingFolders = new List<ConfigFolder>();
            IList<ConfigFolder> otherFolders = new List<ConfigFolder>();
            IList<string> workingFolders = new List<string>();

            //WorkingFolders
            _workingFoldersParam =
                _measureMode.Params.TryGetItem(MeasureParam.WorkingFoldersKey);
            if (_workingFoldersParam != null && !string.IsNullOrEmpty(_workingFoldersParam.Value))
            {
                workingFolders = _workingFoldersParam.Value.Split(';');
            }

            foreach (var availableFolder in _measureMode.AvailableFolders)
            {
                var folder = new ConfigFolder(availableFolder);
                // This tests membership only, not order. Names in the parameter that match no
                // available folder are simply never used.
                if (workingFolders.Contains(folder.Name))
                {
                    allWorkingFolders.Add(folder);
                }
                else
                {
                    otherFolders.Add(folder);
                }
            }

            // Rebuilds the working list in the parameter's order. For example, a value of "B;A"
            // gives B then A, whatever the order of AvailableFolders.
            var orderedWorkingFolders = new List<ConfigFolder>();
            foreach (var workingFolder in workingFolders)
            {
                var folder = allWorkingFolders.FirstOrDefault(x => (x.Name == workingFolder));
                if (folder != null)
                {
                    orderedWorkingFolders.Add(folder);
                }
            }

            _workingFolders.AddRange(orderedWorkingFolders);

            _folders.AddRange(orderedWorkingFolders);
            _folders.AddRange(otherFolders);


            _defaultFolderParam =
                _measureMode.Params.TryGetItem(MeasureParam.DefaultFolderKey);
            if (_defaultFolderParam != null && !string.IsNullOrEmpty(_defaultFolderParam.Value))
            {
                // The lookup searches all folders, not just working ones, so the default may lie
                // outside the working list. An unknown name leaves it null.
                _defaultFolder = Folders.TryGetItem(_defaultFolderParam.Value);
            }

            ConfigFolder lastSelectedFolder = null;
            if (_measureMode.CurrentFolder != null)
            {
                // The mode's current folder is matched by name against the working-folder
                // wrappers. A current folder that is not working yields null here.
                lastSelectedFolder =
                    _workingFolders.FirstOrDefault(x => x.Name == _measureMode.CurrentFolder.Name);
            }

            // Fields are set directly, so DefaultFolderChanged and SelectedFolderChanged are not
            // raised during construction.
            _selectedFolder = lastSelectedFolder ?? _defaultFolder;
        }

        private void UpdateWorkingFoldersSequence()
        {
            // Joins working-folder names with ';'. For example, A and B give "A;B;", which is
            // trimmed to "A;B". The parameter is written only when the text differs, and an empty
            // list writes an empty string.
            var folders = _workingFolders.Aggregate(string.Empty, (current, folder) => current + (folder.Name + ';'));
            folders = folders.TrimEnd(';');
            if (_workingFoldersParam != null && folders != _workingFoldersParam.Value)
            {
                _workingFoldersParam.Value = folders;
            }
        }

        public void AddWorkingFolder(string folderId)
        {
            var folder = _folders.TryGetItem(folderId);
            // Only folders known to the mode can become working folders, and each at most once.
            // Unknown or already-working ids are ignored.
            if (folder != null && !_workingFolders.ContainsKey(folderId))
            {
                _workingFolders.Add(folder);
                UpdateWorkingFoldersSequence();
            }
        }

        public void RemoveWorkingFolder(string folderId)
        {
            var folder = _workingFolders.TryGetItem(folderId);
            if (folder != null)
            {
                _workingFolders.Remove(folder);
                UpdateWorkingFoldersSequence();

                // Removing the default promotes the first remaining working folder, or null when
                // none is left. This goes through the setter, so the event fires and, for a
                // non-null folder, the parameter is rewritten.
                if (_defaultFolder == folder)
                {

                    DefaultFolder = _workingFolders.FirstOrDefault();
                }
            }
        }

        public void MoveItem(int oldIndex, int newIndex)
        {
            // Indexes past the end are clamped to the last position. For example, with 3 folders,
            // MoveItem(5, 0) becomes MoveItem(2, 0).
            if (newIndex >= _workingFolders.Count)
            {
                newIndex = _workingFolders.Count - 1;
            }

            if (oldIndex >= _workingFolders.Count)
            {
                oldIndex = _workingFolders.Count - 1;
            }

            if (_workingFolders.Count > oldIndex && _workingFolders.Count > newIndex)
            {
                // The reorder is done on a copy, and the working list is then cleared and refilled
                // from it.
                var list = _workingFolders.ToList();
                var item = list[oldIndex];

                if (item == null)
                {
                    return;
                }

                list.Remove(item);
                list.Insert(newIndex, item);

                _workingFolders.Clear();
                _workingFolders.AddRange(list);

                var handler = ItemMoved;
                if (handler != null) handler(this, new ItemIndexChangedEventArgs(item.Name, oldIndex, newIndex));

                // Whenever position 0 is involved, the folder now at the head becomes the default,
                // so the default follows the first working folder.
                if (_workingFolders.Count > 0 && (newIndex == 0 || oldIndex == 0))
                {
                    var folder = _workingFolders.FirstOrDefault();
                    if (folder != null)
                    {
                        DefaultFolder = folder;
                    }
                }

                UpdateWorkingFoldersSequence();
                // SelectedFolderChanged is raised even though the selected folder object itself is
                // unchanged.
                if (_selectedFolder != null)
                {
                    RaiseSelectedFolderChanged();
                }
            }
        }

        private void OnFolderCollectionChanged(object sender, CollectionChangedArgs<ConfigFolder> e)
        {
            var handler = FoldersChanged;
            if (handler != null) handler(this, e);
        }

        private void OnWorkingFolderCollectionChanged(object sender, CollectionChangedArgs<ConfigFolder> e)
        {
            var handler = WorkingFoldersChanged;
            if (handler != null) handler(this, e);
        }

        private void RaiseSelectedFolderChanged()
        {
            var handler = SelectedFolderChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class ItemIndexChangedEventArgs : EventArgs
    {
        public string Name { get; private set; }
        /// <summary>
        /// Holds the clamped old index, which can differ from the index the caller passed.
        /// </summary>
        public int OldeIndex { get; private set; }
        public int NewIndex { get; private set; }

        public ItemIndexChangedEventArgs(string name, int oldIndex, int newIndex)
        {
            Name = name;
            OldeIndex = oldIndex;
            NewIndex = newIndex;
        }
    }
}
