/*
 * Represents one configuration folder in the folder panel, with its default and working flags.
 * Both flags are read from the mode at construction and written to the fields directly, so
 * building a view model never changes the mode. Changing IsWorking later adds or removes the
 * folder in the mode's working set by name. The mode keeps at least one working folder.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Config;

namespace Alsaren.Modules.MeasureModule.View.Config
{
    public class FolderVM : ViewModel
    {
        private readonly ConfigFoldersPanelVM _parent;
        private readonly ConfigFolder _folder;
        private readonly ConfigMode _mode;

        private bool _isWorking;
        private bool _isDefault;

        public ConfigFolder Folder
        {
            get { return _folder; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    this.RaisePropertyChanged(() => IsDefault);
                }
            }
        }
        
        public bool IsWorking
        {
            get { return _isWorking; }
            // Clearing the flag is refused while the mode has exactly one working folder, and no
            // change notification is raised then. For example, with two working folders, unticking
            // one calls RemoveWorkingFolder with its name. With one left, unticking is ignored.
            set
            {
                if (_isWorking != value)
                {
                    if (!value)
                    {
                        int remainder = this._mode.WorkingFolders.Count();
                        if (remainder == 1)
                        {
                            return;
                        }
                    }

                    _isWorking = value;
                    this.RaisePropertyChanged(() => IsWorking);

                    if (_isWorking)
                    {
                        this._mode.AddWorkingFolder(this.Folder.Name);
                    }
                    else
                    {
                        this._mode.RemoveWorkingFolder(this.Folder.Name);
                    }
                }

            }
        }

        public string ItemDetailedDescription { get; private set; }

        /// <summary>
        /// A null configFolder throws ArgumentNullException. configMode is used without a check, so
        /// it must not be null.
        /// </summary>
        public FolderVM(ConfigFolder configFolder, ConfigMode configMode, ConfigFoldersPanelVM parent)
        {
            if (configFolder == null)
            {
                throw new ArgumentNullException();
            }
            _folder = configFolder;
            _mode = configMode;
            _parent = parent;
            _isWorking = configMode.WorkingFolders.Contains(configFolder);
            _isDefault = configFolder == configMode.DefaultFolder;
            Description = configFolder.Name;

            // Looks up the key "Measure.<folder name>". When the translation returns the name
            // unchanged, it is treated as having no detailed text and left empty.
            var tempDesp = TranslateHelper.GetTranslation(
                string.Format("Measure.{0}", configFolder.Name));
            this.ItemDetailedDescription = string.Equals(tempDesp, configFolder.Name)
                                               ? string.Empty
                                               : tempDesp;
        }
    }
}
