/*
 * Carries a request that adds a terminal together with a new organization, as a tagged dictionary
 * message. The public constructor stores each of twelve values twice: once in a read-only property
 * and once as an element under an AssignTerminalTags key. Eleven of the values are strings and
 * IsLive is a bool. The private constructor does the reverse, reading the same keys from a
 * received Message back into the properties. Convert is the only caller of the private
 * constructor, and it checks the message tag first.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class AddTerminalWithNewOrganizationRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string TerminalName { get; }

        public string TerminalModel { get; }

        public string TerminalPassword { get; }

        public string OrganizationName { get; }

        public string OrganizationDescription { get; }

        public string CountryName { get; }

        public string ProvinceName { get; }

        public string CityName { get; }

        public string Description { get; }

        public string FileToken { get; }

        public bool IsLive { get; }

        /// <summary>
        /// Passes the request tag to the base so that Convert can recognise the message. Every key
        /// added here is read back under the same key in the private constructor, so adding,
        /// renaming or removing a field means changing both constructors together.
        /// </summary>
        public AddTerminalWithNewOrganizationRequest(string accountId, string terminalName, string terminalModel, string terminalPassword, string organizationName, string organizationDescription
            , string countryName, string provinceName, string cityName, string description, string fileToken, bool isLive) : base(AssignTerminalTags.AddTerminalWithNewOrganizationRequest)
        {
            AccountId = accountId;
            AddMessage(AssignTerminalTags.AccountId, new StringElement(accountId));

            TerminalName = terminalName;
            AddMessage(AssignTerminalTags.TerminalName, new StringElement(terminalName));

            TerminalModel = terminalModel;
            AddMessage(AssignTerminalTags.TerminalModel, new StringElement(terminalModel));

            TerminalPassword = terminalPassword;
            AddMessage(AssignTerminalTags.TerminalPassword, new StringElement(terminalPassword));

            OrganizationName = organizationName;
            AddMessage(AssignTerminalTags.OrganizationName, new StringElement(organizationName));

            OrganizationDescription = organizationDescription;
            AddMessage(AssignTerminalTags.OrganizationDescription, new StringElement(organizationDescription));

            CountryName = countryName;
            // Uses the property just assigned rather than the parameter; both hold the same value,
            // so the stored element equals countryName.
            AddMessage(AssignTerminalTags.CountryName, new StringElement(CountryName));

            ProvinceName = provinceName;
            AddMessage(AssignTerminalTags.ProvinceName, new StringElement(provinceName));

            CityName = cityName;
            AddMessage(AssignTerminalTags.CityName, new StringElement(cityName));

            Description = description;
            AddMessage(AssignTerminalTags.Description, new StringElement(description));

            FileToken = fileToken;
            AddMessage(AssignTerminalTags.FileToken, new StringElement(fileToken));

            IsLive = isLive;
            // IsLive is the only field stored as a BoolElement, so the reading side must fetch it
            // as BoolElement and not StringElement.
            AddMessage(AssignTerminalTags.IsLive, new BoolElement(isLive));
        }

        /// <summary>
        /// Rebuilds the properties from a received message. Each GetElement call names the element
        /// type that the public constructor used for that key.
        /// </summary>
        private AddTerminalWithNewOrganizationRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AssignTerminalTags.AccountId).Value;
            TerminalName = GetElement<StringElement>(AssignTerminalTags.TerminalName).Value;
            TerminalModel = GetElement<StringElement>(AssignTerminalTags.TerminalModel).Value;
            TerminalPassword = GetElement<StringElement>(AssignTerminalTags.TerminalPassword).Value;
            OrganizationName = GetElement<StringElement>(AssignTerminalTags.OrganizationName).Value;
            OrganizationDescription = GetElement<StringElement>(AssignTerminalTags.OrganizationDescription).Value;
            CountryName = GetElement<StringElement>(AssignTerminalTags.CountryName).Value;
            ProvinceName = GetElement<StringElement>(AssignTerminalTags.ProvinceName).Value;
            CityName = GetElement<StringElement>(AssignTerminalTags.CityName).Value;
            Description = GetElement<StringElement>(AssignTerminalTags.Description).Value;
            FileToken = GetElement<StringElement>(AssignTerminalTags.FileToken).Value;
            IsLive = GetElement<BoolElement>(AssignTerminalTags.IsLive).Value;
        }

        /// <summary>
        /// Returns null, rather than throwing, when the tag belongs to another message type. A null
        /// message throws NullReferenceException at the tag check, and errors from the element
        /// reads in the private constructor are not caught here.
        /// </summary>
        public static AddTerminalWithNewOrganizationRequest Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.AddTerminalWithNewOrganizationRequest)
            {
                return null;
            }

            return new AddTerminalWithNewOrganizationRequest(message);
        }
    }
}
