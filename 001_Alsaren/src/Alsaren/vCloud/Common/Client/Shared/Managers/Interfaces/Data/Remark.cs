/*
 * Pairs a friend id with a remark name under the remark's own Id.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class Remark : LocalDbModelBase
    {
        public Remark(string friendId, string name, string id)
        {
            FriendId= friendId;
            Name = name;
            Id = id;
        }

        public Remark()
        {
        }

        /// <summary>
        /// Private setters: only the three-argument constructor sets FriendId and Name; the
        /// parameterless one leaves them null.
        /// </summary>
        public string FriendId { get; private set; }

        public string Name { get; private set; }
    }
}
