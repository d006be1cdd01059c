/*
 * Holds a list of city entries under the Cities key of a FindCitiesByCountryResult message. The
 * parameterless constructor prepares an empty list for Add to fill before sending. The message
 * constructor, reached through Convert after a tag check, looks the list up so that CityMessages
 * can decode it.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindCitiesByCountryResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _cityMessages;

        #endregion

        #region Public Properties
        /// <summary>
        /// Each read builds a new list by converting every stored element with CityMessage.Convert,
        /// reflecting all entries added so far.
        /// </summary>
        public IReadOnlyList<CityMessage> CityMessages => _cityMessages.Value
            .Select(CityMessage.Convert).ToList()
            .ToList();

        #endregion
        #region Constructors

        public FindCitiesByCountryResult() : base(AdminTags.FindCitiesByCountryResult)
        {
            _cityMessages = new ListElement();
            AddMessage(AdminTags.Cities, _cityMessages);
        }
        #endregion

        #region Private Constructors

        public FindCitiesByCountryResult(Message message) : base(message)
        {
            _cityMessages = GetElement<ListElement>(AdminTags.Cities);
        }

        #endregion

        #region Public Methods
        public void Add(CityMessage city)
        {
            _cityMessages.AddMessage(city);
        }

        public static FindCitiesByCountryResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindCitiesByCountryResult) return null;
            return new FindCitiesByCountryResult(message);
        }
        #endregion
    }
}
