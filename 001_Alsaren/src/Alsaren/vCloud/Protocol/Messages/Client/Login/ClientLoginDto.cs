/*
 * Fixes the login type to LoginType.User for client login requests, with force defaulting to
 * false. Results pass the status, account Id and account session Id straight to LoginResult.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Client.Login
{
    internal class ClientLoginRequest : LoginRequest
    {
        public ClientLoginRequest(string name, string password, LoginSource source, bool force = false) : base(name,password,source, LoginType.User ,force)
        {
        }
    }

    internal class ClientLoginResult : LoginResult
    {
        public ClientLoginResult(LoginStatus status, string accountId, string accountSessionId) : base(status,
            accountId, accountSessionId)
        {

        }
    }
}
