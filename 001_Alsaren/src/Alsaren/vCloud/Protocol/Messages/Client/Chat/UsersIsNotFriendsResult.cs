/*
 * Reports user ids that are not friends. They are packed as string entries tagged ChatMemberId
 * inside one list element stored under the MessageIds tag. The receiving constructor, which is
 * also public, unpacks that list into an array for NotFriendIds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class UsersIsNotFriendsResult : DictionaryMessage
    {
        public IEnumerable<string> NotFriendIds { get; }

        public UsersIsNotFriendsResult(IEnumerable<string> userIds) : base(ChatTags.UsersIsNotFriendsResult)
        {
            var list=new ListElement();
            foreach (var id in userIds)
            {
                list.AddMessage(ChatTags.ChatMemberId,new StringElement(id));
            }
            AddMessage(ChatTags.MessageIds,list);
        }

        public UsersIsNotFriendsResult(Message message) : base(message)
        {
            NotFriendIds =
                GetElement<ListElement>(ChatTags.MessageIds)
                    .Value.Select(x =>
                    {
                        // The assert runs only in Debug builds. In Release, a non-string entry
                        // fails at the cast with InvalidCastException, and a null Element casts to
                        // null, so reading Value throws NullReferenceException.
                        Debug.Assert(x.Element != null && x.Element is StringElement);
                        return ((StringElement) x.Element).Value;
                    })
                    .ToArray();
        }

        public static UsersIsNotFriendsResult Convert(Message message)
        {
            if (message.Tag != ChatTags.UsersIsNotFriendsResult)
            {
                return null;
            }

            return new UsersIsNotFriendsResult(message);
        }
    }
}
