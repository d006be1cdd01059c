/*
 * Asks for one poster config by id, sent under AdminTags.ID in a FindPosterConfig message. Convert
 * turns a received Message back into this type and reads the id again.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterConfigRequest : DictionaryMessage
    {
        public string Id { get; }

        public FindPosterConfigRequest(string id) : base(AdminTags.FindPosterConfig)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
        }

        private FindPosterConfigRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
        }
        public new static FindPosterConfigRequest Convert(Message message)
        {
            // A mismatched tag gives null instead of a half-read request.
            if (message.Tag != AdminTags.FindPosterConfig) return null;
            return new FindPosterConfigRequest(message);
        }
    }
}
