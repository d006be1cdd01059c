/*
 * Request that carries only its message tag and no fields. The public constructor builds it for
 * sending, and Convert wraps a received message, returning null when the tag is not
 * GetDisplayServerUrl.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class GetDisplayServerUrlRequest : DictionaryMessage
    {
        public GetDisplayServerUrlRequest()
            : base(LorvizoTags.GetDisplayServerUrl)
        {

        }

        private GetDisplayServerUrlRequest(Message message) : base(message)
        {

        }

        public static GetDisplayServerUrlRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetDisplayServerUrl)
            {
                return null;
            }
            return new GetDisplayServerUrlRequest(message);
        }
    }
}
