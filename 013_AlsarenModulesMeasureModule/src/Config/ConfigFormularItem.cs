/*
 * Wraps a formula meta for choice lists. A null meta throws ArgumentException. Description comes
 * from the meta's description argument when one exists, otherwise from Name.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigFormularItem : INamedObject<string>
    {
        private readonly FormularMeta _meta;

        public string Description { get; private set; }

        public string Name => _meta.Name;

        public ConfigFormularItem(FormularMeta meta)
        {
            if (meta == null)
            {
                throw new ArgumentException();
            }

            _meta = meta;
            // Read once here; later changes to the argument are not reflected.
            MeasureParam descriptionParam = _meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            if (descriptionParam != null)
            {
                Description = descriptionParam.Value;
            }
            else
            {
                Description = Name;
            }
        }
    }
}
