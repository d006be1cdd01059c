/*
 * Holds a list of country entries under the Countries key of a FindAllCountriesResult message. One
 * constructor sets up an empty list for Add to fill before sending; the other looks the list up in
 * a received message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllCountriesResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _countryMessages;

        #endregion

        #region Public Properties

        /// <summary>
        /// Rebuilt on every read by passing each stored element through CountryMessage.Convert, so
        /// it reflects all Add calls made so far.
        /// </summary>
        public IReadOnlyList<CountryMessage> CountryMessages => _countryMessages.Value
            .Select(CountryMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllCountriesResult() : base(AdminTags.FindAllCountriesResult)
        {
            _countryMessages = new ListElement();
            AddMessage(AdminTags.Countries, _countryMessages);
        }

        public FindAllCountriesResult(Message message) : base(message)
        {
            _countryMessages = GetElement<ListElement>(AdminTags.Countries);
        }

        #endregion

        #region Public Methods

        public void Add(CountryMessage province)
        {
            // Appends to the list element that the parameterless constructor registered under
            // Countries.
            _countryMessages.AddMessage(province);
        }

        public static FindAllCountriesResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllCountriesResult) return null;
            return new FindAllCountriesResult(message);
        }

        #endregion
    }
}
