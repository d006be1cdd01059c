/*
 * Carries a terminal's id, software version, model and capability string as four string elements
 * under the UpdateTerminalInfo tag. The public constructor writes them. Convert rebuilds an
 * instance through the private reading constructor and returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class UpdateTerminalInfoRequest : DictionaryMessage
    {
        public string TerminalId { get; }
        public string SoftwareVersion { get; }
        public string TerminalModel { get;  }
        public string Capability { get; }

        public UpdateTerminalInfoRequest(string terminalId, string softwareVersion, string terminalModel, string capability)
            : base(AfterSalesTags.UpdateTerminalInfo)
        {
            TerminalId = terminalId;
            SoftwareVersion = softwareVersion;
            TerminalModel = terminalModel;
            Capability = capability;

            // These four tags are the same AfterSalesTags keys that TerminalMessage uses for the
            // matching fields, so the values sit under the same keys as in a TerminalInfo message.
            AddMessage(AfterSalesTags.TerminalId, new StringElement(terminalId));
            AddMessage(AfterSalesTags.SoftwareVersion, new StringElement(softwareVersion));
            AddMessage(AfterSalesTags.TerminalModel, new StringElement(terminalModel));
            AddMessage(AfterSalesTags.Capability, new StringElement(capability));
        }

        /// <summary>
        /// Reads each value back by the tag it was written under; no value is checked or defaulted
        /// here.
        /// </summary>
        private UpdateTerminalInfoRequest(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;
            SoftwareVersion = GetElement<StringElement>(AfterSalesTags.SoftwareVersion).Value;
            TerminalModel = GetElement<StringElement>(AfterSalesTags.TerminalModel).Value;
            Capability = GetElement<StringElement>(AfterSalesTags.Capability).Value;
        }

        public static UpdateTerminalInfoRequest Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.UpdateTerminalInfo)
            {
                return null;
            }

            return new UpdateTerminalInfoRequest(message);
        }
    }
}
