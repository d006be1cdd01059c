/*
 * Presents one argument's value as a choice from a fixed list taken from its companion argument.
 * The setter ignores any value that is not in that list.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigurableArgItem : INamedObject<string>
    {
        private readonly MeasureParam _param;
        public string Name => _param.Name;

        public string Value
        {
            get { return _param.Value; }
            set
            {
                if (Values.Contains(value))
                {
                    _param.Value = value;
                }
            }
        }

        public IReadableList<string> Values
        {
            get;
            private set;
        }

        public ConfigurableArgItem(MeasureParam param, MeasureParam metaParam)
        {
            _param = param;
            // For example, a companion value of Low;High with a current value of Mid gives Values
            // Low, High, Mid. Empty entries are dropped, and the current value is added so it
            // stays selectable.
            string[] values = metaParam.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            NotificationList<string> configValues = new NotificationList<string>(values, null);
            if (!configValues.Contains(Value))
            {
                configValues.Add(Value);
            }
            Values = configValues;
        }
    }
}
