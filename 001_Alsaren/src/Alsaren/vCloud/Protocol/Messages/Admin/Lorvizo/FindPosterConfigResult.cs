/*
 * Wraps one PosterConfigMessage inside a FindPosterConfigResult message. The sending constructor
 * nests the given message. The decoding constructor, reached through Convert, finds the nested
 * message again and converts it.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterConfigResult: DictionaryMessage
    {
        public PosterConfigMessage PosterConfigMessage { get; }

        public FindPosterConfigResult(PosterConfigMessage posterConfigMessage) : base(AdminTags.FindPosterConfigResult)
        {
            PosterConfigMessage = posterConfigMessage;
            // The message is added under its own tag, while decoding looks it up under
            // AdminTags.PosterConfig, so a round trip works only if the nested message carries
            // that tag.
            AddMessage(posterConfigMessage);
        }

        private FindPosterConfigResult(Message message) : base(message)
        {
            PosterConfigMessage = PosterConfigMessage.Convert(GetMessage(AdminTags.PosterConfig));
        }

        public new static FindPosterConfigResult Convert(Message message)
        {
            // Gives null for any other tag.
            if (message.Tag != AdminTags.FindPosterConfigResult) return null;
            return new FindPosterConfigResult(message);
        }
    }
}
