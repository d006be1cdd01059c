/*
 * Logoff request that forwards name, password and source to LogoffRequest with the login type
 * fixed to Admin.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Login
{
    class AdminLogoffRequest : LogoffRequest
    {
        public AdminLogoffRequest(string name, string password, LoginSource source)
            : base(name, password, source, LoginType.Admin)
        {
        }
    }
}
