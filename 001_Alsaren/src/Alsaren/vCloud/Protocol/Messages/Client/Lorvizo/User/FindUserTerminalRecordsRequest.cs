/*
 * Builds or reads a paged request for a user's terminal records under GetUserTerminalRecords. The
 * base class handles the page fields. This class adds a nested record filter and the user id under
 * RdAccountId. Convert checks the tag before calling the public reading constructor.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class FindUserTerminalRecordsRequest : FindPagedCollectionRequest
    {

        public UserTerminalRecordFilterMessage Filter { get;  }

        public string UserId { get; }

        public FindUserTerminalRecordsRequest(string userId, UserTerminalRecordFilterMessage filter, int pageIndex, int pageSize)
            : base(LorvizoTags.GetUserTerminalRecords, pageIndex, pageSize)
        {
            Filter = filter;
            // Stored as a nested message and read back by LorvizoTags.RecordFilter, the tag its
            // constructor uses.
            AddMessage(filter);

            UserId = userId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        public FindUserTerminalRecordsRequest(Message message) : base(message)
        {
            // The filter's Convert returns null unless the nested message is tagged RecordFilter,
            // so Filter can be null.
            Filter = UserTerminalRecordFilterMessage.Convert(GetMessage(LorvizoTags.RecordFilter));
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        /// <summary>
        /// Returns null for any other tag, including GetUserDiagnosisResults, whose page fields
        /// share the same layout.
        /// </summary>
        public static FindUserTerminalRecordsRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.GetUserTerminalRecords)
            {
                return new FindUserTerminalRecordsRequest(message);
            }
            return null;
        }
    }






}
