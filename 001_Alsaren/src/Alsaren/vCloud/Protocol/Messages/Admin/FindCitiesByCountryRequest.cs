/*
 * Carries one country id under the CountryId key of a FindCitiesByCountry message and reads it
 * back from a received one. Convert rejects other tags with null before the message constructor
 * runs, and CountryId matches the payload in both directions.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindCitiesByCountryRequest : DictionaryMessage
    {
        #region Public Properties
        public string CountryId { get; }

        #endregion

        #region Constructors

        public FindCitiesByCountryRequest(string countryId) : base(AdminTags.FindCitiesByCountry)
        {
            CountryId = countryId;
            AddMessage(AdminTags.CountryId, new StringElement(countryId));
        }

        #endregion

        #region Private Constructors


        public FindCitiesByCountryRequest(Message message) : base(message)
        {
            // Reads the same key that the sending constructor wrote, so sender and receiver must
            // agree on CountryId.
            CountryId = GetElement<StringElement>(AdminTags.CountryId).Value;
        }

        #endregion

        #region Public Methods

        public static FindCitiesByCountryRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindCitiesByCountry) return null;
            return new FindCitiesByCountryRequest(message);
        }

        #endregion
    }
}
