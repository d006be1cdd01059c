/*
 * A request with no fields besides its FindApplications tag. Convert returns null for any other
 * tag and otherwise wraps the incoming message through the private constructor, which adds nothing
 * to the base.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindApplicationsRequest : DictionaryMessage
    {
        #region Constructors

        public FindApplicationsRequest() : base(AdminTags.FindApplications)
        {
        }

        #endregion

        #region Private Constructors

        private FindApplicationsRequest(Message message) : base(message) { }

        #endregion

        #region Public Methods

        public static FindApplicationsRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindApplications) return null;
            return new FindApplicationsRequest(message);
        }

        #endregion

    }
}
