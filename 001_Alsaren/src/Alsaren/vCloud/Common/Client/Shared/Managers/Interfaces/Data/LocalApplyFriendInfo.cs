/*
 * A friend application record that adds nothing to ApplyInfoBase except its own type.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalApplyFriendInfo : ApplyInfoBase
    {
        public LocalApplyFriendInfo()
        {
        }
    }
}
