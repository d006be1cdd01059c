/*
 * Holds a list of province entries under the Provinces key of a message tagged FindProvinces. The
 * parameterless constructor prepares an empty list for Add to fill. The message constructor,
 * reached through Convert after a tag check, looks the list up so that ProvinceMessages can decode
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllProvincesResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _provinceMessages;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each read builds a fresh list by converting every stored element with
        /// ProvinceMessage.Convert, so it reflects all entries added so far.
        /// </summary>
        public IReadOnlyList<ProvinceMessage> ProvinceMessages => _provinceMessages.Value
            .Select(ProvinceMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllProvincesResult() : base(AdminTags.FindProvinces)
        {
            _provinceMessages = new ListElement();
            AddMessage(AdminTags.Provinces, _provinceMessages);
        }

        public FindAllProvincesResult(Message message) : base(message)
        {
            _provinceMessages = GetElement<ListElement>(AdminTags.Provinces);
        }

        #endregion

        #region Public Methods

        public void Add(ProvinceMessage province)
        {
            _provinceMessages.AddMessage(province);
        }

        public static FindAllProvincesResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindProvinces) return null;
            return new FindAllProvincesResult(message);
        }

        #endregion
    }
}
