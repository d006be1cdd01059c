/*
 * Carries the data for creating an organization: the creating admin's id, a name and description,
 * country, province and city ids, and a work order cap. The sending constructor keeps every value
 * as a property and writes seven tagged elements. The Message constructor reads the same seven
 * tags back. Convert checks for AdminTags.NewOrganization and returns null on any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewOrganizationRequest : DictionaryMessage
    {
        public string AdminId { get;}

        public string Description { get; }

        public string Name { get; }

        public string CountryId { get; }

        public string ProvinceId { get; }

        public string CityId { get; }

        public int MaxWorkOrderNumber { get; }
        public NewOrganizationRequest(string adminId, string description, string name, string countryId, string provinceId,
                                      string cityId, int maxWorkOrderNumber)
            : base(AdminTags.NewOrganization)
        {
            AdminId = adminId;
            Description = description;
            Name = name;
            CountryId = countryId;
            ProvinceId = provinceId;
            CityId = cityId;
            MaxWorkOrderNumber = maxWorkOrderNumber;

            // Most elements are built from the properties just assigned, so the property and the
            // written value are equal when construction ends.
            AddMessage(AdminTags.Name, new StringElement(Name));
            AddMessage(AdminTags.CountryId, new StringElement(countryId));
            AddMessage(AdminTags.ProvinceId, new StringElement(ProvinceId));
            AddMessage(AdminTags.CityId, new StringElement(CityId));
            // The admin id is stored under the generic AdminTags.ID key, not AdminTags.AdminId as
            // in NewUserRequest, and the parser reads it from AdminTags.ID. Both sides must agree
            // on the key.
            AddMessage(AdminTags.ID, new StringElement(AdminId));
            AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
            AddMessage(AdminTags.MaxWorkOrderNumber, new IntegerElement(maxWorkOrderNumber));
        }

        /// <summary>
        /// This parsing constructor is public, so a Message can be wrapped directly without the tag
        /// check that Convert makes.
        /// </summary>
        public NewOrganizationRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            CountryId = GetElement<StringElement>(AdminTags.CountryId).Value;
            ProvinceId = GetElement<StringElement>(AdminTags.ProvinceId).Value;
            CityId = GetElement<StringElement>(AdminTags.CityId).Value;
            MaxWorkOrderNumber = GetElement<IntegerElement>(AdminTags.MaxWorkOrderNumber).Value;
        }

        public static NewOrganizationRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewOrganization) return null;
            return new NewOrganizationRequest(message);
        }
    }
}
