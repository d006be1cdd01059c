/*
 * Holds a settable country as a RegionData value.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public interface ICountryEntry
    {
        RegionData Country { get; set; }
    }
}
