/*
 * Carries a request that adds a terminal to an organization identified by its id, as a tagged
 * dictionary message. The public constructor keeps each of eight values in a read-only property
 * and also adds it as an element under its AssignTerminalTags key. Seven of the values are strings
 * and IsLive is a bool. Convert checks the tag and hands a received Message to the private
 * constructor, which reads the same keys back.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class AddTerminalWithOrganizationIdRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string TerminalName { get; }

        public string TerminalModel { get; }

        public string TerminalPassword { get; }

        public string OrganizationId { get; }

        public string Description { get; }

        public string FileToken { get; }
        public bool IsLive { get; }

        /// <summary>
        /// Shares most keys with AddTerminalWithNewOrganizationRequest but sends OrganizationId
        /// instead of the organization name, description and location fields. The tag passed to the
        /// base is what each Convert checks to tell the two apart.
        /// </summary>
        public AddTerminalWithOrganizationIdRequest(string accountId, string terminalName, string terminalModel, string terminalPassword, string organizationId, string description, string fileToken, bool isLive) : base(AssignTerminalTags.AddTerminalWithOrganizationIdRequest)
        {
            AccountId = accountId;
            AddMessage(AssignTerminalTags.AccountId, new StringElement(accountId));

            TerminalName = terminalName;
            AddMessage(AssignTerminalTags.TerminalName, new StringElement(terminalName));

            TerminalModel = terminalModel;
            AddMessage(AssignTerminalTags.TerminalModel, new StringElement(terminalModel));

            TerminalPassword = terminalPassword;
            AddMessage(AssignTerminalTags.TerminalPassword, new StringElement(terminalPassword));

            OrganizationId = organizationId;
            AddMessage(AssignTerminalTags.OrganizationId, new StringElement(organizationId));

            Description = description;
            AddMessage(AssignTerminalTags.Description, new StringElement(description));

            FileToken = fileToken;
            AddMessage(AssignTerminalTags.FileToken, new StringElement(fileToken));

            IsLive = isLive;
            AddMessage(AssignTerminalTags.IsLive, new BoolElement(isLive));
        }

        /// <summary>
        /// Reads each property from the element stored under the same key and element type that the
        /// public constructor wrote, so the two constructors must change together.
        /// </summary>
        private AddTerminalWithOrganizationIdRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AssignTerminalTags.AccountId).Value;
            TerminalName = GetElement<StringElement>(AssignTerminalTags.TerminalName).Value;
            TerminalModel = GetElement<StringElement>(AssignTerminalTags.TerminalModel).Value;
            TerminalPassword = GetElement<StringElement>(AssignTerminalTags.TerminalPassword).Value;
            OrganizationId = GetElement<StringElement>(AssignTerminalTags.OrganizationId).Value;
            Description = GetElement<StringElement>(AssignTerminalTags.Description).Value;
            FileToken = GetElement<StringElement>(AssignTerminalTags.FileToken).Value;
            IsLive = GetElement<BoolElement>(AssignTerminalTags.IsLive).Value;
        }

        /// <summary>
        /// Returns null for a message with any other tag. A null message throws at the tag check,
        /// and failures in the element reads are not caught here, unlike
        /// ChangeTerminalCoverRequest.Convert.
        /// </summary>
        public static AddTerminalWithOrganizationIdRequest Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.AddTerminalWithOrganizationIdRequest)
            {
                return null;
            }

            return new AddTerminalWithOrganizationIdRequest(message);
        }
    }
}
