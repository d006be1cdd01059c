/*
 * Serializable place list in two shapes: China as provinces that each hold cities, and every other
 * country as a flat list of cities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    [DataContract]
    public class CountryInfo
    {
        /// <summary>
        /// Only one ChineseInfo is held beside this list, so province nesting applies to that
        /// single country. The other entries carry cities directly, with no province level.
        /// </summary>
        [DataMember]
        public IList<OtherCountryInfo> OtherCoutries { get; set; }
        [DataMember]
        public ChineseInfo ChineseInfo { get; set; }
    }

    [DataContract]
    public class ProvinceInfo
    {
        [DataMember]
        public string Province { get; set; }
        [DataMember]
        public IList<string> Cities { get; set; }
    }

    [DataContract]
    public class ChineseInfo
    {
        [DataMember]
        public string Country { get; set; }
        [DataMember]
        public IList<ProvinceInfo> Provinces { get; set; }
    }


    [DataContract]
    public class OtherCountryInfo
    {
        [DataMember]
        public string Country { get; set; }
        [DataMember]
        public IList<string> Cities { get; set; }
    }
}
