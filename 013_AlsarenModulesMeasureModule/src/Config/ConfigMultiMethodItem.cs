/*
 * Configuration item for a measurement that offers several alternative methods. The constructor
 * reads the semicolon-separated available-methods argument, wraps each named child meta through
 * ConfigTopItem.CreateConfigItem, and chooses a working method. Setting WorkingMethod writes the
 * chosen method's name back to the working-method argument.
 */
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigMultiMethodItem : ConfigItem
    {
        private ConfigItem _workingMethod;
        private NamedList<ConfigItem> _availableMethods;
        public INamedList<ConfigItem> AvailableMethods { get { return _availableMethods; } }
        public ConfigItem WorkingMethod
        {
            get { return _workingMethod; }
            set
            {
                // Setting null clears the field but leaves the stored working-method argument
                // unchanged, because ChangedDefaultMethodParam ignores null.
                if (_workingMethod != value)
                {
                    _workingMethod = value;
                    ChangedDefaultMethodParam(_workingMethod);
                }
            }
        }

        public ConfigMultiMethodItem(ItemMeta meta)
            : base(meta)
        {
            _availableMethods = new NamedList<ConfigItem>();
            LoadMultiMethodItem();
        }

#region Protected methods
        protected void LoadMultiMethodItem()
        {
            // Get all available methods
            var availableMethodsParam = Meta.Args.TryGetItem(MeasureParam.AvailableMethodsKey);
            if (availableMethodsParam != null)
            {
                var methodNames = availableMethodsParam.Value.Split(';');
                foreach (var methodName in methodNames)
                {
                    // Names with no matching child meta are skipped, so the list holds only
                    // resolvable methods, in argument order.
                    var meth = Meta.ChildItems.TryGetItem(methodName);
                    if (meth != null)
                    {
                        _availableMethods.Add(ConfigTopItem.CreateConfigItem(meth));
                    }
                }

                // Working method
                var workingMethodParam = Meta.Args.TryGetItem(MeasureParam.WorkingMethodKey);
                // No working method is chosen when the working-method argument is missing, even if
                // methods exist. An unknown name falls back to the first method.
                if (_availableMethods.Count() > 0 && workingMethodParam != null)
                {
                    // Default
                    WorkingMethod = _availableMethods.TryGetItem(workingMethodParam.Value) ?? _availableMethods.FirstOrDefault();
                }
            }
        }

        private void ChangedDefaultMethodParam(ConfigItem method)
        {
            if (method != null)
            {
                var workingMethodParam = Meta.Args.TryGetItem(MeasureParam.WorkingMethodKey);
                if (workingMethodParam != null)
                {
                    workingMethodParam.Value = method.Name;
                }
            }
        }
#endregion
    }
}
