/*
 * Carries the data for registering a terminal: the creating admin, name, password, serial number,
 * model, owning organization, and two flags for live support and user assignment. The sending
 * constructor sets all nine properties first and then writes one string or bool element per
 * property. The public Message constructor reads the same nine tags back. Convert returns null for
 * anything that is not AdminTags.NewTerminalRequest.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewTerminalRequest : DictionaryMessage
    {
        public string AdminId { get; }
        public string Description { get; }
        public string Name { get; }
        public string Password { get; }
        public string SerialNumber { get; }
        public string Model { get; }
        public string OrganizationId { get; }

        public bool SupportLive { get; }

        public bool AssignedToUser { get; }
        

        public NewTerminalRequest(string adminId, string description, string name, string password, string serialNumber,
                                  string model, string organizationId, bool supportLive, bool assignedToUser)
            : base(AdminTags.NewTerminalRequest)
        {
            AdminId = adminId;
            Description = description;
            Name = name;
            Password = password;
            SerialNumber = serialNumber;
            Model = model;
            OrganizationId = organizationId;
            SupportLive = supportLive;
            AssignedToUser = assignedToUser;

            AddMessage(AdminTags.Name, new StringElement(Name));
            AddMessage(AdminTags.Password, new StringElement(Password));
            // The admin id sits under AdminTags.ID, the same key NewOrganizationRequest uses for
            // it.
            AddMessage(AdminTags.ID, new StringElement(AdminId));
            // The description uses AdminTags.TerminalDescription rather than the
            // AdminTags.ApplyDescription key used by the organization, feature and user group
            // messages. The parser reads that same tag.
            AddMessage(AdminTags.TerminalDescription, new StringElement(Description));
            AddMessage(AdminTags.SerialNumber, new StringElement(SerialNumber));
            AddMessage(AdminTags.Model, new StringElement(Model));
            AddMessage(AdminTags.OrganizationId, new StringElement(OrganizationId));
            AddMessage(AdminTags.SupportLive, new BoolElement(supportLive));
            AddMessage(AdminTags.AssignedToUser, new BoolElement(assignedToUser));
        }

        /// <summary>
        /// Each GetElement call names the same tag and element type that the sending constructor
        /// used for that field, so changing only one side breaks the round trip.
        /// </summary>
        public NewTerminalRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.TerminalDescription).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Password = GetElement<StringElement>(AdminTags.Password).Value;
            SerialNumber = GetElement<StringElement>(AdminTags.SerialNumber).Value;
            Model = GetElement<StringElement>(AdminTags.Model).Value;
            OrganizationId = GetElement<StringElement>(AdminTags.OrganizationId).Value;
            SupportLive = GetElement<BoolElement>(AdminTags.SupportLive).Value;
            AssignedToUser = GetElement<BoolElement>(AdminTags.AssignedToUser).Value;
        }

        public static NewTerminalRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewTerminalRequest) return null;
            return new NewTerminalRequest(message);
        }
    }
}
