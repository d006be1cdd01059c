/*
 * A request that carries only its FindAllCountries tag; Convert returns null for any other tag and
 * otherwise wraps the incoming message through the private constructor.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllCountriesRequest : DictionaryMessage
    {
        #region Constructors

        public FindAllCountriesRequest() : base(AdminTags.FindAllCountries)
        {
        }

        #endregion

        #region Private Constructors

        private FindAllCountriesRequest(Message message) : base(message) { }

        #endregion

        #region Public Methods

        public static FindAllCountriesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllCountries) return null;
            return new FindAllCountriesRequest(message);
        }

        #endregion

    }
}
