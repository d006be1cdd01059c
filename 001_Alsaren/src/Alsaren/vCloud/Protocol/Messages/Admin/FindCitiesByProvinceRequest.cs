/*
 * Sends one province id under the ID key of a FindCitiesByProvince message and recovers it on the
 * receiving side. The property is assigned first and then used to build the payload element, so
 * both hold the same value.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindCitiesByProvinceRequest : DictionaryMessage
    {
        #region Public Properties
        public string ProvinceId { get; }
        #endregion
        #region Constructors

        public FindCitiesByProvinceRequest(string provinceId) : base(AdminTags.FindCitiesByProvince)
        {
            ProvinceId = provinceId;
            AddMessage(AdminTags.ID, new StringElement(ProvinceId));
        }
        #endregion

        #region Private Constructors

        public FindCitiesByProvinceRequest(Message message) : base(message)
        {
            // Reads the ID key written by the sending constructor; Convert reaches this only for a
            // matching tag.
            ProvinceId = GetElement<StringElement>(AdminTags.ID).Value;
        }

        #endregion

        #region Public Methods

        public static FindCitiesByProvinceRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindCitiesByProvince) return null;
            return new FindCitiesByProvinceRequest(message);
        }
        #endregion
    }
}
