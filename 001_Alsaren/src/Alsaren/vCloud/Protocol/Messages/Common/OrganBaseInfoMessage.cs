/*
 * Packs an organization's id, name, description and shared flag into a dictionary message tagged
 * OrganizationInfo, and unpacks the same four fields from a received message. Each value is kept
 * both as a property and as a tagged element.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Common
{
    public class OrganBaseInfoMessage : DictionaryMessage
    {
        public string OrganizationId { get; }

        public string Name { get; }

        public string Description { get; }

        public bool IsShared { get; }

        /// <summary>
        /// Each field is written under its own tag, and the decoding constructor reads the same
        /// tags, so a renamed tag must change on both sides.
        /// </summary>
        public OrganBaseInfoMessage(string organizationId, string name, string description, bool isShared = false) : base(CommonTags.OrganizationInfo)
        {
            OrganizationId = organizationId;
            AddMessage(CommonTags.OrganizationId, new StringElement(organizationId));
            Name = name;
            AddMessage(CommonTags.OrganizationName, new StringElement(name));
            Description = description;
            AddMessage(CommonTags.OrganizationDescription, new StringElement(description));
            IsShared = isShared;
            AddMessage(CommonTags.IsShared, new BoolElement(isShared));
        }

        private OrganBaseInfoMessage(Message message) : base(message)
        {
            OrganizationId = GetElement<StringElement>(CommonTags.OrganizationId).Value;
            Name = GetElement<StringElement>(CommonTags.OrganizationName).Value;
            Description = GetElement<StringElement>(CommonTags.OrganizationDescription).Value;
            IsShared = GetElement<BoolElement>(CommonTags.IsShared).Value;
        }

        /// <summary>
        /// Returns null for any other tag rather than throwing, so callers can test a message with
        /// a single null check.
        /// </summary>
        public static OrganBaseInfoMessage Convert(Message message)
        {
            if (message.Tag == CommonTags.OrganizationInfo)
            {
                return new OrganBaseInfoMessage(message);
            }

            return null;
        }
    }
}
