/*
 * Defines a message that pairs a report server type, sent as an integer, with a server URL string
 * under ReportTags keys. The private Message constructor reads both back, and Convert applies it
 * only to ReportTags.ServerInfoMessage messages, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Report
{
    internal class ServerInfoMessage : DictionaryMessage
    {
        /// <summary>
        /// The properties have setters, but the elements are created once in the constructor from
        /// the arguments, so assigning the properties later does not change what the message
        /// carries.
        /// </summary>
        public ReportServerType ServerType { get; set; }
        public string ServerUrl { get; set; }
        public ServerInfoMessage(ReportServerType serverType, string serverUrl) : base(ReportTags.ServerInfoMessage)
        {
            ServerType = serverType;
            ServerUrl = serverUrl;
            AddMessage(ReportTags.ServerType, new IntegerElement((int)ServerType));
            AddMessage(ReportTags.ServerUrl, new StringElement(serverUrl));
        }

        private ServerInfoMessage(Message message)
            : base(message)
        {
            ServerType =(ReportServerType) GetElement<IntegerElement>(ReportTags.ServerType).Value;
            ServerUrl = GetElement<StringElement>(ReportTags.ServerUrl).Value;
        }

        public static new ServerInfoMessage Convert(Message message)
        {
            return message.Tag == ReportTags.ServerInfoMessage ? new ServerInfoMessage(message) : null;
        }
    }
}
