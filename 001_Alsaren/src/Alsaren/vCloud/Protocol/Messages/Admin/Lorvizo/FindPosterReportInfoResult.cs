/*
 * Wraps one PosterReportInfoMessage in a FindPosterReportInfoResult message. The first constructor
 * nests the given message for sending. The second constructor, which Convert uses, finds and
 * converts the nested message of a received one.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterReportInfoResult : DictionaryMessage
    {
        public PosterReportInfoMessage PosterReportInfo { get; }

        public FindPosterReportInfoResult(PosterReportInfoMessage posterReportInfo) :
            base(AdminTags.FindPosterReportInfoResult)
        {
            PosterReportInfo = posterReportInfo;
            // The message is added under its own tag, while decoding looks it up under
            // AdminTags.PosterReportInfo, so the nested message has to carry that tag for a round
            // trip.
            AddMessage(posterReportInfo);
        }

        public FindPosterReportInfoResult(Message message)
            : base(message)
        {
            PosterReportInfo = PosterReportInfoMessage.Convert(GetMessage(AdminTags.PosterReportInfo));
        }

        public new static FindPosterReportInfoResult Convert(Message message)
        {
            // Only the matching tag is decoded; anything else gives null.
            if (message.Tag == AdminTags.FindPosterReportInfoResult)
                return new FindPosterReportInfoResult(message);

            return null;
        }
    }
}
