/*
 * Same pattern for a terminal: five fields are written into a TerminalInfo dictionary message and
 * read back by tag, with OrganizationId and IsShared optional when building.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Common
{
    public class TerminalBaseInfoMessage : DictionaryMessage
    {
        public string TerminalId { get; }

        public string Name { get; }

        public string Description { get; }

        public string OrganizationId { get; }

        public bool IsShared { get; }

        /// <summary>
        /// An omitted organization id is still written, as an empty string, so messages built here
        /// always contain an OrganizationId element for the decoder to read.
        /// </summary>
        public TerminalBaseInfoMessage(string terminalId, string name, string description, string organizationId = "", bool isShared = false) : base(CommonTags.TerminalInfo)
        {
            TerminalId = terminalId;
            AddMessage(CommonTags.TerminalId, new StringElement(terminalId));
            Name = name;
            AddMessage(CommonTags.TerminalName, new StringElement(name));
            Description = description;
            AddMessage(CommonTags.TerminalDescription, new StringElement(description));
            OrganizationId = organizationId;
            AddMessage(CommonTags.OrganizationId, new StringElement(organizationId));
            IsShared = isShared;
            AddMessage(CommonTags.IsShared, new BoolElement(isShared));
        }

        /// <summary>
        /// Reads the five elements by the same tags the public constructor writes; OrganizationId
        /// uses the same tag as in the organization message.
        /// </summary>
        private TerminalBaseInfoMessage(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(CommonTags.TerminalId).Value;
            Name = GetElement<StringElement>(CommonTags.TerminalName).Value;
            Description = GetElement<StringElement>(CommonTags.TerminalDescription).Value;
            OrganizationId = GetElement<StringElement>(CommonTags.OrganizationId).Value;
            IsShared = GetElement<BoolElement>(CommonTags.IsShared).Value;
        }

        /// <summary>
        /// Dispatches by tag: anything not tagged TerminalInfo yields null.
        /// </summary>
        public static TerminalBaseInfoMessage Convert(Message message)
        {
            if (message.Tag == CommonTags.TerminalInfo)
            {
                return new TerminalBaseInfoMessage(message);
            }

            return null;
        }
    }
}
