/*
 * Asks for one poster report by id, sent under AdminTags.ID in a FindPosterReportInfo message.
 * Convert rebuilds the request from a received message and reads the id again.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterReportInfoRequest : DictionaryMessage
    {
        public string Id { get; }

        public FindPosterReportInfoRequest(string id)
            : base(AdminTags.FindPosterReportInfo)
        {
            Id = id;

            AddMessage(AdminTags.ID, new StringElement(id));
        }

        private FindPosterReportInfoRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
        }

        public new static FindPosterReportInfoRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag != AdminTags.FindPosterReportInfo) return null;
            return new FindPosterReportInfoRequest(message);
        }
    }
}
