/*
 * Login request that forwards all arguments to LoginRequest with the login type fixed to Admin;
 * force defaults to false.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Login
{
    class AdminLoginRequest : LoginRequest
    {
        public AdminLoginRequest(string name, string password, LoginSource source, bool force = false)
            : base(name, password, source, LoginType.Admin,force)
        {
        }
    }
}
