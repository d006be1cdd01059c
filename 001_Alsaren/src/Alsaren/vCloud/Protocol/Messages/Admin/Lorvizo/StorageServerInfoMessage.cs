/*
 * Describes a storage server as a StorageServer message. It carries an id, address, port,
 * description, creation time and an optional province and city. The public constructor stores each
 * value and adds a tagged element for it. The private constructor, reached through Convert, reads
 * the same tags back. Province and city are nested messages that are added only when given and
 * read only when present, so either may be null after a round trip.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class StorageServerInfoMessage : DictionaryMessage
    {
        /// <summary>
        /// 录像上传服务器地址
        /// </summary>
        public string Address { get; }
        /// <summary>
        /// 录像上传服务器端口
        /// </summary>
        public int Port { get; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// 省份
        /// </summary>
        public ProvinceMessage Province { get; }

        /// <summary>
        /// 城市
        /// </summary>
        public CityMessage City { get; }
        
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; }

        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; }

        public StorageServerInfoMessage(string id, string address, int port, string desc, ProvinceMessage provinceMessage, CityMessage cityMessage, DateTime createTime) :
            base(AdminTags.StorageServer)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            Address = address;
            AddMessage(AdminTags.StorageServerAddress, new StringElement(Address));
            Port = port;
            AddMessage(AdminTags.StorageServerPort, new IntegerElement(Port));
            Description = desc;
            // The description is written under the ApplyDescription tag, which the reading
            // constructor also uses.
            AddMessage(AdminTags.ApplyDescription, new StringElement(desc));
            if (provinceMessage != null)
            {
                Province = provinceMessage;
                // Reading looks this nested message up by AdminTags.ProvinceMessage, so the
                // province is recovered only if the added message carries that tag.
                AddMessage(provinceMessage);
            }
            if (cityMessage != null)
            {
                City = cityMessage;
                AddMessage(cityMessage);
            }
            CreateTime = createTime;
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
        }


        private StorageServerInfoMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Address = GetElement<StringElement>(AdminTags.StorageServerAddress).Value;
            Port = GetElement<IntegerElement>(AdminTags.StorageServerPort).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            // When the tag is absent, Province stays null instead of being looked up.
            if (HasTag(AdminTags.ProvinceMessage))
            {
                Province = ProvinceMessage.Convert(GetMessage(AdminTags.ProvinceMessage));
            }
            if (HasTag(AdminTags.CityMessage))
            {
                City = CityMessage.Convert(GetMessage(AdminTags.CityMessage));
            }

            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
        }


        public static StorageServerInfoMessage Convert(Message message)
        {
            // Any other tag yields null, which callers must check.
            if (message.Tag == AdminTags.StorageServer)
            {
                return new StorageServerInfoMessage(message);
            }
            return null;
        }

    }
}
