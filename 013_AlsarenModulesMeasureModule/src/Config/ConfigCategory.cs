/*
 * A named category whose Description falls back to its id when none is given.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigCategory : INamedObject<string>
    {
        public string Name
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public ConfigCategory(string id, string description = null)
        {
            this.Name = id;
            this.Description = description ?? this.Name;
        }
    }
}
