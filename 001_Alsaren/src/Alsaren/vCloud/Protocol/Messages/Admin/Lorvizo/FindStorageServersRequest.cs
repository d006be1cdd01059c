/*
 * Requests a page of storage servers. Paging and the keyword come entirely from
 * FindPagedCollectionRequest, and this class adds no field of its own. Convert rebuilds it from a
 * FindStorageServers message.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindStorageServersRequest : FindPagedCollectionRequest
    {
        public FindStorageServersRequest(string keyword, int pageIndex, int pageSize) : base(AdminTags.FindStorageServers, pageIndex, pageSize, keyword)
        {
        }

        /// <summary>
        /// The base reads the paging and keyword elements; there is nothing extra to read here.
        /// </summary>
        protected FindStorageServersRequest(Message message) : base(message)
        {
        }

        public new static FindStorageServersRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.FindStorageServers)
                return new FindStorageServersRequest(message);
            return null;
        }
    }
}
