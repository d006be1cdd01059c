/*
 * Messages used to find out where terminal data should go: an empty request tagged
 * GetTerminalDataTargetUrl, a result that carries the target URL, and a message that describes a
 * storage server by address and port. Each type writes its values as tagged elements in a public
 * constructor and reads them back in a private constructor. A static Convert calls the private
 * constructor only when the message tag matches, and returns null otherwise.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo
{
    class GetTerminalDataTargetUrlRequest : DictionaryMessage
    {
        /// <summary>
        /// Holds no elements, so the tag alone identifies the request.
        /// </summary>
        public GetTerminalDataTargetUrlRequest() : base(TerminalTags.GetTerminalDataTargetUrl)
        {
        }

        GetTerminalDataTargetUrlRequest(Message message) : base(message)
        {
        }

        public new static GetTerminalDataTargetUrlRequest Convert(Message message)
        {
            if (message.Tag != TerminalTags.GetTerminalDataTargetUrl)
            {
                return null;
            }
            return new GetTerminalDataTargetUrlRequest(message);
        }
    }

    class GetTerminalDataTargetUrlResult : DictionaryMessage
    {
        public string ServerUrl { get; }

        public GetTerminalDataTargetUrlResult(string serverUrl) : base(TerminalTags.GetTerminalDataTargetUrlResult)
        {
            ServerUrl = serverUrl;
            AddMessage(TerminalTags.TerminalDataTargetUrl, new StringElement(serverUrl));
        }

        GetTerminalDataTargetUrlResult(Message message) : base(message)
        {
            // Reads the URL under the same TerminalTags.TerminalDataTargetUrl key that the public
            // constructor writes.
            ServerUrl = GetElement<StringElement>(TerminalTags.TerminalDataTargetUrl).Value;
        }

        public new static GetTerminalDataTargetUrlResult Convert(Message message)
        {
            if (message.Tag != TerminalTags.GetTerminalDataTargetUrlResult)
            {
                return null;
            }
            return new GetTerminalDataTargetUrlResult(message);
        }
    }

    /// <summary>
    /// Also nested inside AddRecordSuccess, which looks it up by TerminalTags.StoragerInfo and
    /// decodes it with this Convert.
    /// </summary>
    class StoragerInfoMessage : DictionaryMessage
    {
        public StoragerInfoMessage(string address, int port) : base(TerminalTags.StoragerInfo)
        {
            Address = address;
            AddMessage(TerminalTags.StoragerAddress, new StringElement(Address));
            Port = port;
            AddMessage(TerminalTags.StoragerPort, new IntegerElement(Port));
        }

        StoragerInfoMessage(Message message) : base(message)
        {
            Address = GetElement<StringElement>(TerminalTags.StoragerAddress).Value;
            Port = GetElement<IntegerElement>(TerminalTags.StoragerPort).Value;
        }

        public static StoragerInfoMessage Convert(Message message)
        {
            // Same tag rule as the other Convert methods: a matching tag decodes the message, and
            // any other tag returns null.
            if (message.Tag==TerminalTags.StoragerInfo)
            {
                return new StoragerInfoMessage(message);
            }
            return null;
        }

        public string Address { get; }

        public int Port { get; }
    }
}
