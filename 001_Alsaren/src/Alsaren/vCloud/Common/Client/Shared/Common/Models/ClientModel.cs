/*
 * Empty abstract base for client models, adding no members to IClientModel.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Models
{
    public abstract class ClientModel : IClientModel
    {
        protected ClientModel()
        {
        }
    }
}
