/*
 * Holds expert user entries in one ListElement under AdminTags.UserInfoes, inside a
 * FindExpertUserInfoResult message. A sender creates an empty result and calls Add once per entry.
 * A receiver goes through Convert, which wraps the list element already in the message, so
 * ExpertUserMessages reads back the sent entries.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindExpertUsersResult : DictionaryMessage
    {
        private readonly ListElement _expertUsers;

        /// <summary>
        /// Builds a fresh list on every read by converting each stored item, so changes to the
        /// returned list never reach the message.
        /// </summary>
        public IReadOnlyList<ExpertUserMessage> ExpertUserMessages => new List<ExpertUserMessage>(_expertUsers.Value.Select(ExpertUserMessage.Convert));

        public FindExpertUsersResult() : base(AdminTags.FindExpertUserInfoResult)
        {
            _expertUsers = new ListElement();
            // The list element is registered here while still empty; later Add calls fill this
            // same instance, so they show up in the message.
            AddMessage(AdminTags.UserInfoes, _expertUsers);
        }

        private FindExpertUsersResult(Message message) : base(message)
        {
            _expertUsers = GetElement<ListElement>(AdminTags.UserInfoes);
        }

        public void Add(ExpertUserMessage userInfoMessage)
        {
            _expertUsers.AddMessage(userInfoMessage);
        }

        public new static FindExpertUsersResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindExpertUserInfoResult) return null;
            return new FindExpertUsersResult(message);
        }
    }
}
