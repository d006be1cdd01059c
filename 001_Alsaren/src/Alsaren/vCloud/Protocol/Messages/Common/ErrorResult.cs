/*
 * Carries a failure code together with a text description, either building one to send or
 * recovering one from a received ResultMessage.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Common
{
    public class ErrorResult : ResultMessage
    {
        public string Description { get; }

        public ErrorResult(int failCode, string description = "") : base(failCode)
        {
            Description = description;
            AddMessage(CommonTags.Description, new StringElement(description));
        }

        private ErrorResult(Message message) : base(message)
        {
            Description = GetElement<StringElement>(CommonTags.Description).Value;
        }

        /// <summary>
        /// Returns null unless the message carries a Description tag, so a bare result without text
        /// does not become an ErrorResult.
        /// </summary>
        public static ErrorResult From(ResultMessage rm)
        {
            if (rm.HasTag(CommonTags.Description))
            {
                return new ErrorResult(rm);
            }
            return null;
        }
    }
}
