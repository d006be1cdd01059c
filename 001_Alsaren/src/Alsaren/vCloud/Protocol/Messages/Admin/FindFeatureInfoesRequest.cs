/*
 * A paged request with no fields of its own: pageIndex, pageSize and keyword go to
 * FindPagedCollectionRequest along with the FindFeatureInfoes tag. Convert returns null for any
 * other tag and otherwise wraps the message through the base.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindFeatureInfoesRequest : FindPagedCollectionRequest
    {
        #region Constructors

        public FindFeatureInfoesRequest(
            int pageIndex,
            int pageSize,
            string keyword) 
            : base(AdminTags.FindFeatureInfoes, pageIndex, pageSize,keyword)
        {
        }

        #endregion

        #region Private Constructors

        public FindFeatureInfoesRequest(Message message) : base(message) { }

        #endregion

        #region Public Methods 

        public static FindFeatureInfoesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindFeatureInfoes) return null;
            return new FindFeatureInfoesRequest(message);
        }

        #endregion

    }
}
