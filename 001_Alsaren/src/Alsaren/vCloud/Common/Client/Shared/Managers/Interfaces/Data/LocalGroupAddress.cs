/*
 * A group address whose display name is simply its stored Name.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalGroupAddress : LocalDbModelBase, IAddress
    {
        public string Name { get; set; }

        /// <summary>
        /// Read-only mirror of Name.
        /// </summary>
        [CustomIgnore]
        public string DisplayName => Name;
    }
}
