/*
 * Holds one page of user records together with a total count of matches, under the
 * FindUserRecordsResult tag. The constructor creates an empty list element and adds it to the
 * message. Add then appends records to that same list element, and the UserRecordMessages property
 * converts the list entries back on each read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.ClientUser
{
    class FindUserRecordsResult : DictionaryMessage
    {
        private readonly ListElement _userRecordMessages;

        public int TotalCount { get; }

        public IReadOnlyList<UserRecordMessage> UserRecordMessages
        {
            // Builds a new list on every access, passing each entry through
            // UserRecordMessage.Convert, so an entry with another tag appears as null.
            get { return new List<UserRecordMessage>(_userRecordMessages.Value.Select(UserRecordMessage.Convert).ToList()); }
        }

        public FindUserRecordsResult(int totalCount)
            : base(AdminTags.FindUserRecordsResult)
        {
            _userRecordMessages = new ListElement();
            AddMessage(AdminTags.UserRecords, _userRecordMessages);

            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindUserRecordsResult(Message message)
            : base(message)
        {
            _userRecordMessages = GetElement<ListElement>(AdminTags.UserRecords);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }


        public void Add(UserRecordMessage userRecordMessage)
        {
            _userRecordMessages.AddMessage(userRecordMessage);
        }

        public static FindUserRecordsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserRecordsResult)
            {
                return null;
            }
            return new FindUserRecordsResult(message);
        }
    }
}
