/*
 * Carries the edited details of an organization: Id, description, name, country, province and city
 * Ids, and the maximum number of work orders. The sending constructor stores every value in a
 * property and then writes each one as an element under its own tag. The public message
 * constructor reads the same tags back, and Convert checks the ModifyOrganization tag before
 * parsing.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ModifyOrganizationRequest : DictionaryMessage
    {
        public string Id { get; }
        /// <summary>
        /// 获取组织描述。
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// 获取组织名。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 获取国家 ID。
        /// </summary>
        public string CountryId { get; }

        /// <summary>
        /// 获取省份 ID。
        /// </summary>
        public string ProvinceId { get; }

        /// <summary>
        /// 获取城市 ID。
        /// </summary>
        public string CityId { get; }

        /// <summary>
        /// 最大工作单数
        /// </summary>
        public int MaxWorkOrderNumber { get; }

        public ModifyOrganizationRequest(string id, string description, string name, string countryId, string provinceId, 
            string cityId, int maxWorkOrderNumber) : base(AdminTags.ModifyOrganization)
        {
            Id = id;
            Description = description;
            Name = name;
            CountryId = countryId;
            ProvinceId = provinceId;
            CityId = cityId;
            MaxWorkOrderNumber = maxWorkOrderNumber;
            // The Id is written under AdminTags.OrganizationId, not AdminTags.ID, and the
            // description under AdminTags.ApplyDescription; the reader uses the same tags, so
            // changing one side alone breaks the round trip.
            AddMessage(AdminTags.OrganizationId, new StringElement(Id));
            AddMessage(AdminTags.Name, new StringElement(Name));
            AddMessage(AdminTags.CountryId, new StringElement(CountryId));
            AddMessage(AdminTags.ProvinceId, new StringElement(ProvinceId));
            AddMessage(AdminTags.CityId, new StringElement(CityId));
            AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
            // The work-order limit travels as an IntegerElement and is sent as given; no range
            // check is made, so zero or negative values pass through.
            AddMessage(AdminTags.MaxWorkOrderNumber, new IntegerElement(maxWorkOrderNumber));

        }

        /// <summary>
        /// Public, unlike most readers here, so a message can be parsed without the tag check that
        /// Convert makes.
        /// </summary>
        public ModifyOrganizationRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.OrganizationId).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            CountryId = GetElement<StringElement>(AdminTags.CountryId).Value;
            ProvinceId = GetElement<StringElement>(AdminTags.ProvinceId).Value;
            CityId = GetElement<StringElement>(AdminTags.CityId).Value;
            MaxWorkOrderNumber = GetElement<IntegerElement>(AdminTags.MaxWorkOrderNumber).Value;
        }

        public new static ModifyOrganizationRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ModifyOrganization ? null : new ModifyOrganizationRequest(message);
        }
    }
}
