/*
 * Builds and parses the admin message that changes a storage server's province, city and
 * description by its id. The public constructor sets each property and adds a string element under
 * its tag. Convert checks for ModifyStorageServer and decodes through the protected constructor,
 * which reads the same four tags back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ModifyStorageServerRequest : DictionaryMessage
    {
        public string Id { get; private set; }

        public string ProvinceId { get; private set; }

        public string CityId { get; private set; }

        public string Description { get; private set; }

        public ModifyStorageServerRequest(string id, string provinceId, string cityId, string description)
            : base(AdminTags.ModifyStorageServer)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));

            ProvinceId = provinceId;
            AddMessage(AdminTags.ProvinceId, new StringElement(provinceId));

            CityId = cityId;
            AddMessage(AdminTags.CityId, new StringElement(cityId));

            Description = description;
            // The description goes under the ApplyDescription tag, so the decoding constructor
            // must read that tag and not a Description tag.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
        }

        /// <summary>
        /// Protected rather than private, so a derived class can decode from a Message without
        /// going through Convert's tag check.
        /// </summary>
        protected ModifyStorageServerRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            ProvinceId = GetElement<StringElement>(AdminTags.ProvinceId).Value;
            CityId = GetElement<StringElement>(AdminTags.CityId).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
        }

        public static ModifyStorageServerRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.ModifyStorageServer)
            {
                return new ModifyStorageServerRequest(message);
            }

            return null;
        }
    }
}
