/*
 * Login result for an admin session that passes status, account id and session id unchanged to
 * LoginResult.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Login
{
    class AdminLoginResult : LoginResult
    {
        public AdminLoginResult(LoginStatus status, string accountId, string accountSessionId)
            : base(status, accountId, accountSessionId)
        {
        }
    }
}
