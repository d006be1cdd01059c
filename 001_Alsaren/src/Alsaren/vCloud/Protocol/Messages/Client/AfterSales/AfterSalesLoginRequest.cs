/*
 * Builds an after-sales user's login request: the base login message with the login type fixed to
 * AfterSalesUser, and force left false unless the caller asks for it.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class AfterSalesLoginRequest : LoginRequest
    {
        public AfterSalesLoginRequest(
          string name,
          string password,
          LoginSource source,
          bool force = false)
          : base(name, password, source, LoginType.AfterSalesUser, force)
        {
        }
    }
}
