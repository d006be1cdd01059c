/*
 * Logoff result for an admin session that passes its status unchanged to LogoffResult.
 */
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Login
{
    class AdminLogoffResult : LogoffResult
    {
        public AdminLogoffResult(LogoffStatus status)
            : base(status)
        {
        }
    }
}
