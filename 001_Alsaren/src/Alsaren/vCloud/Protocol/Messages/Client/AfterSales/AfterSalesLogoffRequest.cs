/*
 * Builds the logoff request for an after-sales user by passing name, password and source to the
 * base logoff message with the login type AfterSalesUser.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class AfterSalesLogoffRequest : LogoffRequest
    {
        public AfterSalesLogoffRequest(string name, string password, LoginSource source)
            : base(name, password, source, LoginType.AfterSalesUser)
        {
        }
    }
}
