/*
 * Builds and parses the admin request that assigns a set of admin share ids to a user. The public
 * constructor keeps a copy of the ids and writes them as a list of AdminShareId entries, then adds
 * the user id. Convert checks the NewAssignRecord tag and the protected constructor reads the user
 * id and the list back.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewAssignRecordRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public string UserId { get; private set; }

        public NewAssignRecordRequest(string userId, IEnumerable<string> ids)
            : base(AdminTags.NewAssignRecord)
        {

            // Ids is an array copy taken here, so later changes to the caller's collection do not
            // reach it.
            Ids = new List<string>(ids.ToArray());

            var itemIdsList = new ListElement();
            foreach (var id in ids)
            {
                itemIdsList.AddMessage(AdminTags.AdminShareId, new StringElement(id));
            }

            AddMessage(AdminTags.AdminShareIds, itemIdsList);

            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        protected NewAssignRecordRequest(Message message) : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;

            // Entry order is kept, so Ids comes back in the order the sender wrote the entries.
            Ids = new List<string>(GetElement<ListElement>(AdminTags.AdminShareIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static NewAssignRecordRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.NewAssignRecord)
            {
                return new NewAssignRecordRequest(message);
            }
            return null;
        }
    }
}
