/*
 * An application to join a group, extending ApplyInfoBase with the id of the target group.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalApplyJoinGroupInfo : ApplyInfoBase
    {

        public string GroupId { get; set; }
 
        public LocalApplyJoinGroupInfo()
        {
        }
    }
}
