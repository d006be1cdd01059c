/*
 * Result message that carries one display server URL, stored as a string element under
 * LorvizoTags.DisplayServerUrl.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo
{
    class GetDisplayServerUrlResult : DictionaryMessage
    {
        public string ServerUrl { get; }

        public GetDisplayServerUrlResult(string serverUrl) : base(LorvizoTags.GetDisplayServerUrlResult)
        {
            ServerUrl = serverUrl;
            AddMessage(LorvizoTags.DisplayServerUrl, new StringElement(serverUrl));
        }

        GetDisplayServerUrlResult(Message message) : base(message)
        {
            ServerUrl = GetElement<StringElement>(LorvizoTags.DisplayServerUrl).Value;
        }

        /// <summary>
        /// Returns null for any message whose tag is not GetDisplayServerUrlResult, so callers can
        /// try several Convert methods in turn. A matching tag is the only check made here; reading
        /// the URL is left to the private constructor.
        /// </summary>
        public new static GetDisplayServerUrlResult Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetDisplayServerUrlResult)
            {
                return null;
            }
            return new GetDisplayServerUrlResult(message);
        }
    }
}
