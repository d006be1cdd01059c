/*
 * Logoff request that forwards name, password and source to LogoffRequest with the login type
 * fixed to User.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Admin.ClientUser
{
    class UserLogoffRequest : LogoffRequest
    {
        public UserLogoffRequest(string name, string password, LoginSource source)
            : base(name, password, source, LoginType.User)
        {
        }
    }
}
