/*
 * A request made up of only its FindProvinces tag; Convert returns null for any other tag and
 * otherwise wraps the incoming message through the private constructor.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllProvincesRequest : DictionaryMessage
    {
        #region Constructors

        public FindAllProvincesRequest() : base(AdminTags.FindProvinces)
        {
        }

        #endregion

        #region Private Constructors

        private FindAllProvincesRequest(Message message) : base(message) { }

        #endregion

        #region Public Methods

        public static FindAllProvincesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindProvinces) return null;
            return new FindAllProvincesRequest(message);
        }

        #endregion

    }
}
