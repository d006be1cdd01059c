/*
 * Carries a list of city entries under the Cities key of a message tagged FindCitiesByProvince.
 * The sender builds it empty and calls Add per city. The receiver obtains it through Convert,
 * which checks the tag, and then reads the entries through CityMessages.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindCitiesByProvinceResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _cityMessages;

        #endregion

        #region Public Properties
        /// <summary>
        /// Every access re-converts each stored element with CityMessage.Convert, so changes to the
        /// returned list are not kept.
        /// </summary>
        public IReadOnlyList<CityMessage> CityMessages => _cityMessages.Value
            .Select(CityMessage.Convert).ToList()
            .ToList();

        #endregion
        #region Constructors

        public FindCitiesByProvinceResult() : base(AdminTags.FindCitiesByProvince)
        {
            _cityMessages = new ListElement();
            AddMessage(AdminTags.Cities, _cityMessages);
        }
        #endregion

        #region Private Constructors

        public FindCitiesByProvinceResult(Message message) : base(message)
        {
            _cityMessages = GetElement<ListElement>(AdminTags.Cities);
        }

        #endregion

        #region Public Methods
        public void Add(CityMessage city)
        {
            _cityMessages.AddMessage(city);
        }

        public static FindCitiesByProvinceResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindCitiesByProvince) return null;
            return new FindCitiesByProvinceResult(message);
        }
        #endregion
    }
}
