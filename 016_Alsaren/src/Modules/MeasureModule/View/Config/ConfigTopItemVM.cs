/*
 * Presents a top-level configuration item with a checkbox-style IsWorking flag that adds the item
 * to, or removes it from, its folder's working items and then has the window refresh its button
 * state.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System.Linq;
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigTopItemVM : ConfigItemVMBase<ConfigTopItem>
    {
        private bool _isWorking;

        public bool IsWorking
        {
            get
            {
                return _isWorking;
            }

            set
            {
                if (_isWorking != value)
                {
                    // Clearing is refused, silently and with no notification, while the folder has
                    // exactly one working item. The folder can therefore not be emptied: with one
                    // working item, unchecking leaves everything unchanged.
                    if (!value)
                    {
                        var workingCount = ConfigFolder.WorkingItems.Count();
                        if (workingCount == 1)
                        {
                            return;
                        }
                    }

                    _isWorking = value;
                    RaisePropertyChanged(() => IsWorking);

                    if (_isWorking)
                    {
                        ConfigFolder.AddWorkingItem(Name);
                    }
                    else
                    {
                        ConfigFolder.RemoveWorkingItem(Name);
                    }

                    ConfigWindow.UpdateSelectAndUnselectButtonState();
                }
            }
        }

        public ConfigTopItemVM(ConfigTopItem configTopItem, ConfigFolder configFolder, MeasureConfigWindowVM rootWindow)
            : base(configTopItem, configFolder, rootWindow)
        {
            // The initial state comes from folder membership. With no folder, the item starts as
            // not working.
            if (ConfigFolder != null)
            {
                _isWorking = ConfigFolder.WorkingItems.Contains(configTopItem);
            }
        }
    }
}
