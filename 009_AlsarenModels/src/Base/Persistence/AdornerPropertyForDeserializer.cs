/*
 * Builds a property from stored text, converting it with the given parser when one is supplied and
 * otherwise keeping the raw string as the value.
 */
using System;

namespace Alsaren.Models.Base.Persistence
{
    public class AdornerPropertyForDeserializer : AdornerProperty
    {
        public AdornerPropertyForDeserializer(string name, string value, Func<string, string, object> stringToProperty)
            : base(name, value, null)
        {
            if (stringToProperty != null)
            {
                this.Value = stringToProperty(this.Name, value);
            }
        }
    }
}
