/*
 * Keeps one measure mode's folders in step with its settings. The available folders are the full
 * set. The working folders are the subset named by a ';'-separated parameter. The default and
 * current folders must both come from the working set. Changes to the available list prune the
 * working list. Changes to the working list repair the default and current folders. Reload and
 * Initialize rebuild the working set from the parameters. Setting the current folder deactivates
 * the old folder's current item and activates the new one's, unless the measure service asks to
 * keep it.
 */
namespace Alsaren.Modules.MeasureModule.Applications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.XPath;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Modules.MeasureModule.ItemMetas;

    /// <summary>
    /// Lookups of this mode by name in a named list use ModeType as the key.
    /// </summary>
    public class MeasureMode : INamedObject<string>
    {
        /// <summary>
        /// All folders this mode knows of. Every working, default and current folder is drawn from
        /// this list.
        /// </summary>
        private readonly NamedList<MeasureFolder> _availableFolders;
        /// <summary>
        /// The ordered subset of available folders built from the working-folders parameter. Its
        /// change callback keeps the default and current folders valid.
        /// </summary>
        private readonly NamedList<MeasureFolder> _workingFolders;
        /// <summary>
        /// Holds exactly two parameters, the working-folder names and the default-folder name,
        /// fetched by key below.
        /// </summary>
        private readonly NamedList<MeasureParam> _params;
        private MeasureFolder _defaultFolder;
        private MeasureFolder _currentFolder;

        public event EventHandler<CollectionChangedArgs<MeasureFolder>> AvailableFoldersChanged;
        public event EventHandler<CollectionChangedArgs<MeasureFolder>> WorkingFoldersChanged;
        public event EventHandler DefaultFolderChanged;
        public event EventHandler CurrentFolderChanged;
        public event EventHandler AssociateModeChanged;

        string INamedObject<string>.Name { get { return ModeType; } }

        public string ModeType { get; private set; }

        public MeasureApplication Application { get; private set; }

        public string ModeName { get; private set; }


        /// <summary>
        /// This is false until AssosiateScanMode stores a scan mode's display name. A null scan
        /// mode makes it false again.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return !string.IsNullOrEmpty(ModeName);
            }
        }


        public DefinitionPriorityEnum Priority { get; private set; }

        public INamedList<MeasureFolder> AvailableFolders
        {
            get { return _availableFolders; }
        }

        public INamedList<MeasureFolder> WorkingFolders
        {
            get { return _workingFolders; }
        }

        public MeasureFolder DefaultFolder
        {
            get { return _defaultFolder; }
            // Only a folder already in the working list is accepted. Any other value, or the
            // folder already set, is ignored and raises no event.
            set
            {
                if (!ReferenceEquals(_defaultFolder, value) && _workingFolders.Contains(value))
                {
                    _defaultFolder = value;
                    OnDefaultFolderChanged();
                }
            }
        }

        public MeasureFolder CurrentFolder
        {
            get { return _currentFolder; }
            // The new value must be null or a working folder. The old item is switched off before
            // the new folder is initialised, and the event fires last, so listeners see the new
            // folder ready.
            set
            {
                if (!ReferenceEquals(_currentFolder, value) && (WorkingFolders.Contains(value) || value == null))
                {
                    // If the service is missing or is not MeasureServiceImpl, this is null. In
                    // that case items are always deactivated and activated, with no retain check.
                    var measureService  = ServiceManager.Instance.GetService<IMeasureService>() as MeasureServiceImpl;
                    if (_currentFolder != null && _currentFolder.CurrentItem != null)
                    {
                        if (measureService == null || !measureService.NeedRetain(_currentFolder.CurrentItem))
                        {
                            _currentFolder.CurrentItem.OnDeActivate();
                        }
                    }

                    // The field is assigned before the new folder is initialised, so CurrentFolder
                    // already returns the new folder during its Initialize.
                    _currentFolder = value;
                    if (_currentFolder != null)
                    {
                        _currentFolder.Initialize();
                        if (_currentFolder.CurrentItem != null)
                        {
                            if (measureService == null || !measureService.NeedRetain(_currentFolder.CurrentItem))
                            {
                                _currentFolder.CurrentItem.OnActivate();
                                _currentFolder.CurrentItem.Initialize(null);
                            }
                        }
                    }

                    OnCurrentFolderChanged();
                }
            }
        }

        private MeasureParam DefaultFolderParam { get { return this.Params[MeasureParam.DefaultFolderKey]; } }
        private MeasureParam WorkingFoldersParam { get { return this.Params[MeasureParam.WorkingFoldersKey]; } }

        internal INamedList<MeasureParam> Params
        {
            get { return _params; }
        }

        private bool _isInitialized = false;
        public MeasureMode(string modeType, MeasureApplication application, DefinitionPriorityEnum priority)
        {
            this.ModeType = modeType;
            this.Application = application;
            this.Priority = priority;
            _availableFolders = new NamedList<MeasureFolder>(OnAvailableFoldersChanged);
            _workingFolders = new NamedList<MeasureFolder>(OnWorkingFoldersChanged);

            // Both parameters start with an empty value at this mode's priority. Initialize and
            // Reload read them by key, so the keys must stay present.
            _params = new NamedList<MeasureParam>
                {
                    new MeasureParam(MeasureParam.WorkingFoldersKey, string.Empty, priority), 
                    new MeasureParam(MeasureParam.DefaultFolderKey, string.Empty, priority), 
                };
        }

        /// <summary>
        /// Returns true if any available folder reloaded, or if either parameter was dirty with a
        /// non-empty value. The default parameter is applied first against the old working list,
        /// then applied again after the list is rebuilt.
        /// </summary>
        public bool Reload()
        {
            var reloaded = false;
            foreach (var folder in this.AvailableFolders)
            {
                if (folder.Reload())
                {
                    reloaded = true;
                }
            }
            
            if (this.DefaultFolderParam != null && this.DefaultFolderParam.IsValueDirty && !string.IsNullOrEmpty(this.DefaultFolderParam.Value))
            {
                // TryGetItem presumably yields null for an unknown name. That null is not a
                // working folder, so the setter ignores it and the old default stays.
                this.DefaultFolder = _workingFolders.TryGetItem(this.DefaultFolderParam.Value);
                if (this.CurrentFolder == null)
                {
                    this.CurrentFolder = this.DefaultFolder;
                }
                reloaded = true;
            }

            if(this.WorkingFoldersParam != null && this.WorkingFoldersParam.IsValueDirty && !string.IsNullOrEmpty(this.WorkingFoldersParam.Value))
            {
                // The current folder's name is saved before it is cleared, so that it can be
                // restored if the rebuilt list still contains a folder of that name.
                var currentFolderName = _currentFolder == null ? string.Empty : _currentFolder.Name;
                this.CurrentFolder = null;
                _workingFolders.Clear();
                MeasureFolder folderToBeActivated;
                using (_workingFolders.LockOnCollectionChanged())
                {
                    // Names are looked up in order, and unknown names are skipped. For example,
                    // "A;B;X" with no available folder X gives working folders A then B.
                    var workingFolderNames = this.WorkingFoldersParam.Value.Split(';').ToList();
                    foreach (var workingFolderName in workingFolderNames)
                    {
                        var folder = _availableFolders.TryGetItem(workingFolderName);
                        if (folder != null)
                        {
                            _workingFolders.Add(folder);
                        }
                    }
                }
                
                folderToBeActivated = _workingFolders.TryGetItem(currentFolderName);
                if (folderToBeActivated != null)
                {
                    this.CurrentFolder = folderToBeActivated;
                }

                // If the old current folder did not survive the rebuild, the current folder falls
                // back to the default named by the parameter.
                this.DefaultFolder = _workingFolders.TryGetItem(this.DefaultFolderParam.Value);
                if (this.CurrentFolder == null)
                {
                    this.CurrentFolder = this.DefaultFolder;
                }
                reloaded = true;
            }

            return reloaded;
        }

        /// <summary>
        /// Initialize runs before the default is made current, so that the working list and default
        /// folder exist on first association. The event fires after the current folder has changed.
        /// </summary>
        internal void AssosiateScanMode(IMode scanMode)
        {
            this.ModeName = scanMode == null ? string.Empty : scanMode.Meta.DisplayName;
            this.Initialize();
            this.CurrentFolder = this.DefaultFolder;
                
            OnAssociateModeChanged();
        }

        /// <summary>
        /// The _isInitialized flag makes this run once per mode. Later changes to the parameters
        /// reach the folders only through Reload, which leaves the flag alone.
        /// </summary>
        internal void Initialize()
        {
            if(!_isInitialized)
            {
                var workingFolderNames = WorkingFoldersParam.Value.Split(';');
                using (_workingFolders.LockOnCollectionChanged())
                {
                    _workingFolders.Clear();
                    foreach (var folderName in workingFolderNames)
                    {
                        var folder = _availableFolders.TryGetItem(folderName);
                        if (folder != null)
                        {
                            _workingFolders.Add(folder);
                        }
                    }
                }
                this.DefaultFolder = _workingFolders.TryGetItem(this.DefaultFolderParam.Value);
                _isInitialized = true;
            }
        }

        public void AddFolder(MeasureFolder folder)
        {
            _availableFolders.Add(folder);
        }

        public void RemoveFolder(MeasureFolder folder)
        {
            _availableFolders.Remove(folder);
        }


        /// <summary>
        /// Folders removed from the available list are also dropped from the working list, and this
        /// runs inside the working list's lock. The original change arguments are passed on to
        /// listeners unchanged.
        /// </summary>
        private void OnAvailableFoldersChanged(object sender, CollectionChangedArgs<MeasureFolder> e)
        {
            using (_workingFolders.LockOnCollectionChanged())
            {
                foreach (var removedFolder in e.RemovedItems)
                {
                    if (_workingFolders.Contains(removedFolder))
                    {
                        _workingFolders.Remove(removedFolder);
                    }
                }
                var eventHandler = AvailableFoldersChanged;
                if (eventHandler != null) eventHandler(this, e);
            }
        }


        /// <summary>
        /// Listeners are told first, then the default is repaired. When the default has left the
        /// working list, the folder named by the parameter's DefaultValue is chosen, else the first
        /// working folder. A current folder that was removed moves to the new default.
        /// </summary>
        private void OnWorkingFoldersChanged(object sender, CollectionChangedArgs<MeasureFolder> e)
        {
            var eventHandler = WorkingFoldersChanged;
            if (eventHandler != null) eventHandler(this, e);
            if (!_workingFolders.Contains(this.DefaultFolder))
            {
                this.DefaultFolder = _workingFolders.TryGetItem(this.DefaultFolderParam.DefaultValue) ?? _workingFolders.FirstOrDefault(); ;
            }

            if (this.CurrentFolder != null && !_workingFolders.Contains(this.CurrentFolder))
            {
                this.CurrentFolder = this.DefaultFolder;
            }
        }


        private void OnDefaultFolderChanged()
        {
            var eventHandler = DefaultFolderChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        private void OnCurrentFolderChanged()
        {
            var eventHandler = CurrentFolderChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }


        
        private void OnAssociateModeChanged()
        {
            var eventHandler = AssociateModeChanged;
            if (eventHandler != null) eventHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Callers must dispose the returned object to end the lock on the available folders.
        /// </summary>
        public IDisposable LockOnAvailableFoldersChanging()
        {
            return _availableFolders.LockOnCollectionChanged();
        }

        /// <summary>
        /// The flag is passed to every available folder, not only the working ones.
        /// </summary>
        internal void Register(bool isRegister)
        {
            foreach (var folder in this.AvailableFolders)
            {
                folder.Register(isRegister);
            }
        }
    }
}
