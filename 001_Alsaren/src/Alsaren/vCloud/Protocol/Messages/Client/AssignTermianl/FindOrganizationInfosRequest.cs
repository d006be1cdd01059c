/*
 * Carries a search for organizations by country, province and city. Each value is written as a
 * string element under its AssignTerminalTags key and read back under the same key once Convert
 * accepts a message with the request tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class FindOrganizationInfosRequest : DictionaryMessage
    {
        public string CountryName { get; }

        public string ProvinceName { get; }

        public string CityName { get; }

        /// <summary>
        /// All three location strings are added whatever their values. The constructor does no
        /// checks of its own on empty or null names.
        /// </summary>
        public FindOrganizationInfosRequest(string countryName, string provinceName, string cityName) : base(AssignTerminalTags.FindOrganizationInfosRequest)
        {
            CountryName = countryName;
            AddMessage(AssignTerminalTags.CountryName, new StringElement(CountryName));

            ProvinceName = provinceName;
            AddMessage(AssignTerminalTags.ProvinceName, new StringElement(provinceName));

            CityName = cityName;
            AddMessage(AssignTerminalTags.CityName, new StringElement(cityName));
        }

        private FindOrganizationInfosRequest(Message message) : base(message)
        {
            CountryName = GetElement<StringElement>(AssignTerminalTags.CountryName).Value;
            ProvinceName = GetElement<StringElement>(AssignTerminalTags.ProvinceName).Value;
            CityName = GetElement<StringElement>(AssignTerminalTags.CityName).Value
;        }

        /// <summary>
        /// Returns null when the tag differs; the private constructor runs only after the tag
        /// matches.
        /// </summary>
        public static FindOrganizationInfosRequest Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.FindOrganizationInfosRequest)
            {
                return null;
            }

            return new FindOrganizationInfosRequest(message);
        }
    }
}
