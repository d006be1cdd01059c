/*
 * Asks to give one user a set of applications. The user id is sent as a string and the application
 * ids as a ListElement of ApplicationId-tagged entries, which the message constructor reads back
 * after Convert checks the tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AssignUserApplicationRequest : DictionaryMessage
    {
        public string UserId;
        public IReadOnlyList<string> ApplicationIds;

        public AssignUserApplicationRequest(string userId, IReadOnlyList<string> applicationsIds)
            : base(AdminTags.AssignUserApplicationsRequest)
        {
            UserId = userId;
            // The caller's list is kept as given, not copied. Changes the caller makes afterwards
            // show in ApplicationIds but not in the ListElement already built.
            ApplicationIds = applicationsIds;
            ListElement list = new ListElement();
            foreach (var id in applicationsIds)
            {
                list.AddMessage(AdminTags.ApplicationId, new StringElement(id));
            }
            AddMessage(AdminTags.ApplicationIds, list);
            AddMessage(AdminTags.UserId, new StringElement(UserId));
        }

        public AssignUserApplicationRequest(Message message)
            : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
            List<Message> idMessageList = GetElement<ListElement>(AdminTags.ApplicationIds).Value;
            // Each entry must hold a StringElement; the strings are collected into a new list in
            // the order they were sent.
            ApplicationIds = new List<string>(idMessageList.Select(x => ((StringElement)x.Element).Value));
        }

        public static new AssignUserApplicationRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AssignUserApplicationsRequest) return null;
            return new AssignUserApplicationRequest(message);
        }
    }
}
