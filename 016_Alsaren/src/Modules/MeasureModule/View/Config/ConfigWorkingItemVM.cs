/*
 * Presents a working item and records, at construction, whether it is its folder's default item.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigWorkingItemVM : ConfigItemVMBase<ConfigTopItem>
    {
        private bool _isDefault;

        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }

            // Only the local flag changes here. The folder's DefaultItem is not updated.
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    RaisePropertyChanged(() => IsDefault);
                }
            }
        }

        public ConfigWorkingItemVM(ConfigTopItem configTopItem, ConfigFolder configFolder, MeasureConfigWindowVM rootWindow)
            : base(configTopItem, configFolder, rootWindow)
        {
            // Uses == against the folder's DefaultItem, so the folder must not be null.
            this._isDefault = configTopItem == this.ConfigFolder.DefaultItem;
        }
    }
}
