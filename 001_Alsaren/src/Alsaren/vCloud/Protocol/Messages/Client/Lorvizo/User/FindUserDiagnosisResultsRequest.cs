/*
 * Builds or reads a paged request for a user's diagnosis results under GetUserDiagnosisResults.
 * The base writes the page fields; this class adds a nested result filter and the user id. The
 * reading constructor is public and does not check the tag itself, so Convert is the gate that
 * checks it.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class FindUserDiagnosisResultsRequest : FindPagedCollectionRequest
    {
        
        public UserDiagnosisResultFilterMessage Filter { get;  }

        public string UserId { get;  }

        public FindUserDiagnosisResultsRequest(string userId, UserDiagnosisResultFilterMessage filter, int pageIndex, int pageSize)
            : base(LorvizoTags.GetUserDiagnosisResults, pageIndex, pageSize)
        {
            Filter = filter;
            // The filter goes in as a nested message, and it is read back by
            // LorvizoTags.ResultFilter, the tag its own constructor sets.
            AddMessage(filter);

            UserId = userId;
            // The user id is written under RdAccountId here, and the filter's base also writes its
            // own user id inside the nested filter.
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        public FindUserDiagnosisResultsRequest(Message message) : base(message)
        {
            // Filter is null if the nested message under ResultFilter does not convert.
            Filter = UserDiagnosisResultFilterMessage.Convert(GetMessage(LorvizoTags.ResultFilter));
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static FindUserDiagnosisResultsRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.GetUserDiagnosisResults)
            {
                return new FindUserDiagnosisResultsRequest(message);
            }
            return null;
        }
    }






}
