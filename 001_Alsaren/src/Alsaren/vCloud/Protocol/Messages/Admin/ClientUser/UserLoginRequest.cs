/*
 * Login request that forwards all arguments to LoginRequest with the login type fixed to User;
 * force defaults to false.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Admin.ClientUser
{
    class UserLoginRequest : LoginRequest
    {
        public UserLoginRequest(string name, string password, LoginSource source, bool force = false)
            : base(name, password, source, LoginType.User, force)
        {
        }
    }
}
