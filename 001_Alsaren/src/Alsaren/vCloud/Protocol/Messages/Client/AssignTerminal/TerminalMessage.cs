/*
 * Describes one terminal: its id, name, serial number, model, owning organization, creation time,
 * live support flag, file token and creator. The public constructor fills the properties and then
 * writes twelve elements under AssignTerminalTags keys: strings as StringElements, the time as a
 * DateTimeElement and the live flag as a BoolElement. The private constructor reads the same
 * twelve tags back. Convert builds an instance only for messages tagged TerminalMessage, which
 * lets other result messages embed and recover it.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    internal class TerminalMessage : DictionaryMessage
    {
        /// <summary>
        /// Id is the only property with a public setter; changing it after construction does not
        /// update the TerminalId element already written, so the message keeps the old id.
        /// </summary>
        public string Id { get; set; }

        public string Description { get; }

        public DateTime CreateTime { get; }

        public string Name { get; }

        public string SerialNumber { get; }

        public string Model { get; }

        public string OrganizationId { get; }

        public string OrganizationName { get; }

        public string OrganizationDescription { get; }

        public bool SupportLive { get; }

        public string FileToken { get; }

        public string CreatorUserId { get; }

        public TerminalMessage(
          string id,
          string description,
          DateTime createTime,
          string name,
          string serialNumber,
          string model,
          string organizationId,
          string organizationName,
          string organizationDescription,
          bool supportLive,
          string fileToken,
          string creatorUserId)
          : base(AssignTerminalTags.TerminalMessage)
        {
            this.Id = id;
            this.Description = description;
            this.CreateTime = createTime;
            this.Name = name;
            this.SerialNumber = serialNumber;
            this.Model = model;
            // Properties are set first, and each element is built from a property or from the same
            // argument, so both hold equal values at construction.
            this.SupportLive = supportLive;
            this.FileToken = fileToken;
            this.OrganizationId = organizationId;
            this.OrganizationName = organizationName;
            this.OrganizationDescription = organizationDescription;
            this.CreatorUserId = creatorUserId;
            this.OrganizationDescription = organizationDescription;
            // The TerminalId tag is shared with DeleteUserTerminalRequest, and TerminalName with
            // FindTerminalByNameRequest.
            this.AddMessage(AssignTerminalTags.TerminalId, new StringElement(this.Id));
            this.AddMessage(AssignTerminalTags.Description, new StringElement(this.Description));
            this.AddMessage(AssignTerminalTags.CreateTime, new DateTimeElement(this.CreateTime));
            this.AddMessage(AssignTerminalTags.TerminalName, new StringElement(name));
            this.AddMessage(AssignTerminalTags.SerialNumber, new StringElement(this.SerialNumber));
            this.AddMessage(AssignTerminalTags.TerminalModel, new StringElement(this.Model));
            this.AddMessage(AssignTerminalTags.OrganizationId, new StringElement(organizationId));
            this.AddMessage(AssignTerminalTags.OrganizationName, new StringElement(organizationName));
            this.AddMessage(AssignTerminalTags.OrganizationDescription, new StringElement(organizationDescription));
            this.AddMessage(AssignTerminalTags.SupportLive, new BoolElement(supportLive));
            this.AddMessage(AssignTerminalTags.FileToken, new StringElement(fileToken));
            this.AddMessage(AssignTerminalTags.CreatorUserId, new StringElement(this.CreatorUserId));
        }

        private TerminalMessage(Message message)
            : base(message)
        {
            // Each lookup is by tag, so these twelve reads match the twelve writes above; adding a
            // field means adding both a write in the public constructor and a read here.
            this.Id = this.GetElement<StringElement>(AssignTerminalTags.TerminalId).Value;
            this.Description = this.GetElement<StringElement>(AssignTerminalTags.Description).Value;
            this.CreateTime = this.GetElement<DateTimeElement>(AssignTerminalTags.CreateTime).Value;
            this.Name = this.GetElement<StringElement>(AssignTerminalTags.TerminalName).Value;
            this.SerialNumber = this.GetElement<StringElement>(AssignTerminalTags.SerialNumber).Value;
            this.Model = this.GetElement<StringElement>(AssignTerminalTags.TerminalModel).Value;
            this.OrganizationId = this.GetElement<StringElement>(AssignTerminalTags.OrganizationId).Value;
            this.OrganizationName = this.GetElement<StringElement>(AssignTerminalTags.OrganizationName).Value;
            this.OrganizationDescription = this.GetElement<StringElement>(AssignTerminalTags.OrganizationDescription).Value;
            this.SupportLive = this.GetElement<BoolElement>(AssignTerminalTags.SupportLive).Value;
            this.FileToken = this.GetElement<StringElement>(AssignTerminalTags.FileToken).Value;
            this.CreatorUserId = this.GetElement<StringElement>(AssignTerminalTags.CreatorUserId).Value;
        }

        public static TerminalMessage Convert(Message message)
        {
            // Returns null for other tags; FindTerminalByNameResult passes such a null on as its
            // property value.
            return message.Tag != AssignTerminalTags.TerminalMessage ? null : new TerminalMessage(message);
        }
    }
}
