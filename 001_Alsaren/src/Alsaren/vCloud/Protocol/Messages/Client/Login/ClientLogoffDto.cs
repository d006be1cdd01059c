/*
 * Client-side logoff request and result that pass their arguments to the shared logoff types,
 * fixing the request's login type to LoginType.User.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Client.Login
{
    internal class ClientLogoffRequest : LogoffRequest
    {
        public ClientLogoffRequest(string name, string password, LoginSource source) : base(name, password, source, LoginType.User)
        {
        }
    }

    internal class ClientLogoffResult : LogoffResult
    {
        public ClientLogoffResult(LogoffStatus status) : base(status)
        {
        }
        
    }
}
