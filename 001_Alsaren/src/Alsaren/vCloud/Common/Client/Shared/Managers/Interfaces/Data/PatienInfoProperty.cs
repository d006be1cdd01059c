/*
 * Immutable name and value pair for one patient field, both kept as strings.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class PatienInfoProperty
    {
        public string Name { get; }

        public string Value { get; }

        public PatienInfoProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
