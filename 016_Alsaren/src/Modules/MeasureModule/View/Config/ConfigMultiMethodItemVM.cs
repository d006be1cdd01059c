/*
 * Presents an item that offers several alternative methods, one of which is the working method. A
 * view model is built for each available method. The working method's child items and configurable
 * arguments are copied into this item's own ItemVMs and ConfigurableArgs, so the UI shows the
 * active method's content in place of the item's own.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System.Linq;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigMultiMethodItemVM : ConfigItemVM
    {
        public NamedList<ConfigItemVM> AvailableMethods { get; private set; }

        public ConfigItemVM WorkingMethod
        {
            get
            {
                // The getter looks up the model's working method by Name in AvailableMethods. It
                // returns null when there is no working method or no listed method has that name.
                var multiItem = ConfigItem as ConfigMultiMethodItem;
                if (multiItem != null && multiItem.WorkingMethod != null)
                {
                    return AvailableMethods.FirstOrDefault(x => x.Name == multiItem.WorkingMethod.Name);
                }

                return null;
            }
            set
            {
                var multiItem = ConfigItem as ConfigMultiMethodItem;
                if (multiItem != null)
                {
                    // A switch happens only when the current and new methods both exist and differ
                    // by reference. ItemVMs is then rebuilt from the new method and shares its
                    // child view model instances.
                    if (multiItem.WorkingMethod != null && value != null && multiItem.WorkingMethod != value.ConfigItem)
                    {
                        multiItem.WorkingMethod = value.ConfigItem;
                        RaisePropertyChanged(() => WorkingMethod);
                        ItemVMs.Clear();
                        var workingMethod = WorkingMethod;
                        if (workingMethod != null)
                        {
                            foreach (var item in workingMethod.ItemVMs)
                            {
                                ItemVMs.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // 调用该方法仅是为了更新参数
                        if (ItemVMs.Count == 0)
                        {
                            var workingMethod = WorkingMethod;
                            if (workingMethod != null)
                            {
                                foreach (var item in workingMethod.ItemVMs)
                                {
                                    ItemVMs.Add(item);
                                }
                            }
                        }
                    }

                    // The arguments are rebuilt on every call, whichever branch ran, and the panel
                    // is shown only if the working method has at least one argument.
                    ConfigurableArgs.Clear();
                    
                    if (WorkingMethod != null)
                    {
                        ConfigurableArgs.AddRange(WorkingMethod.ConfigurableArgs);
                    }
                    IsShowConfigurableArgs = ConfigurableArgs.Count > 0;
                }
            }
        }

        public ConfigMultiMethodItemVM(ConfigMultiMethodItem configItem, ConfigFolder configFolder, MeasureConfigWindowVM rootWindow)
            : base(configItem, configFolder, rootWindow)
        {
            AvailableMethods = new NamedList<ConfigItemVM>();
            LoadMethods(configItem);
        }

        /// <summary>
        /// CreateConfigItemVM may itself build multi-method or protocol view models, so the method
        /// tree is built recursively. Methods that produce no view model are skipped.
        /// </summary>
        private void LoadMethods(ConfigMultiMethodItem multiItem)
        {
            if (multiItem != null)
            {
                foreach (var methodItem in multiItem.AvailableMethods)
                {
                    var methodVM = CreateConfigItemVM(methodItem);
                    if (methodVM != null) AvailableMethods.Add(methodVM);
                }

                // A default method is offered for choice only when two or more methods exist.
                IsShowDefaultMethod = AvailableMethods.Count > 1;
                if (multiItem.WorkingMethod != null)
                {
                    // When the model's working method is the same object as the listed method, the
                    // setter's reference check fails and it takes the update-only path. Since
                    // ItemVMs is still empty, this fills it and the arguments.
                    if (AvailableMethods.ContainsKey(multiItem.WorkingMethod.Name)) WorkingMethod = AvailableMethods[multiItem.WorkingMethod.Name];
                }
            }
        }
    }
}
