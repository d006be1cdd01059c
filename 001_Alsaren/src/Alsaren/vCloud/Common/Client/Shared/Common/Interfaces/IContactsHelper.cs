/*
 * Asynchronously returns a sequence of ContactInfo records for callers to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IContactsHelper
    {
        Task<IEnumerable<ContactInfo>> GetContacts();
    }
}
