/*
 * Builds and parses the request that adds a storage server, carrying its address, port,
 * description, province id and city id. The public constructor sets each property and then writes
 * its value under its own tag. The protected constructor rebuilds the same five properties from a
 * received Message by looking up those tags. Convert returns null for a message whose tag is not
 * NewStorageServer.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 添加保存服务器
    /// </summary>
    class NewStorageServerRequest : DictionaryMessage
    {
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port
        {
            get;
            private set;
        }

        public string ProvinceId
        {
            get;
            private set;
        }

        public string CityId
        {
            get;
            private set;
        }


        /// <summary>
        /// 服务器说明
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public NewStorageServerRequest(string address, int port, string description, string provinceId,
            string cityId)
            : base(AdminTags.NewStorageServer)
        {
            Address = address;
            AddMessage(AdminTags.StorageServerAddress, new StringElement(address));
            Port = port;
            // The port travels as an integer element, so the protected constructor reads it with
            // IntegerElement rather than StringElement.
            AddMessage(AdminTags.StorageServerPort, new IntegerElement(port));

            Description = description;
            // The description is stored under the ApplyDescription tag, and the read side looks it
            // up under that same tag.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            ProvinceId = provinceId;
            AddMessage(AdminTags.ProvinceId, new StringElement(provinceId));

            CityId = cityId;
            AddMessage(AdminTags.CityId, new StringElement(cityId));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected NewStorageServerRequest(Message message)
            : base(message)
        {
            Address = GetElement<StringElement>(AdminTags.StorageServerAddress).Value;
            Port = GetElement<IntegerElement>(AdminTags.StorageServerPort).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            ProvinceId = GetElement<StringElement>(AdminTags.ProvinceId).Value;
            CityId = GetElement<StringElement>(AdminTags.CityId).Value;
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static NewStorageServerRequest Convert(Message message)
        {
            // Returns null rather than throwing when the tag differs.
            return message.Tag == AdminTags.NewStorageServer ? new NewStorageServerRequest(message) : null;
        }
    }
}
