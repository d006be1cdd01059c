/*
 * Loads a region table from a JSON file embedded in the assembly into static lookups. It then
 * converts country, province and city names between their English and Chinese forms, choosing the
 * output form from TranslateHelper.CurrentLanguage. LoadData must run before anything else,
 * because every other method reads the OtherEntries and ChinaEntry it fills. Until then ChinaEntry
 * is null, so China lookups throw, and OtherEntries is empty, so other-country lookups return
 * empty results. The name lookups accept either language, and the Key methods turn a name shown in
 * Chinese into its English form. GetResionDisplayName chains the name lookups to turn a stored
 * "country|province|city" key into display text.
 */
using Alsaren.IUS.Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class RegionHelper
    {
        /// <summary>
        /// Holds every country except China and is filled only by LoadData, which appends to it;
        /// nothing here clears it.
        /// </summary>
        private static IList<OtherCountryEntry> OtherEntries = new List<OtherCountryEntry>();
        /// <summary>
        /// China is kept apart from OtherEntries and uses a province level that the other countries
        /// lack.
        /// </summary>
        private static ChinaCountryEntry ChinaEntry;
        /// <summary>
        /// Raw deserialized data, read only inside LoadData while the two lookup fields are built.
        /// </summary>
        private static CountryInfo Countries;
        /// <summary>
        /// 获取所有国家名字
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetCountryNames()
        {
            List<string> countries = new List<string>();
            // Sorting is always by English name, so in Chinese mode the Chinese names still come
            // out in English alphabetical order.
            var others =  OtherEntries.OrderBy(x => x.Country.English).Select(c=>c.Country);
            countries = TranslateHelper.CurrentLanguage == "Chinese" ? others.Select(r => r.Chinese).ToList() : others.Select(r => r.English).ToList();

            string china = TranslateHelper.CurrentLanguage == "Chinese" ? ChinaEntry.Country.Chinese : ChinaEntry.Country.English;

            // China is added after sorting, at index 0, so it always heads the list.
            countries.Insert(0, china);
            return countries;
        }

        /// <summary>
        /// 获取所有中国省份
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetChinaProvinces()
        {
            // Provinces keep the file's order and are not sorted, unlike other countries' cities.
            var list = ChinaEntry.Provinces.Select(p => p.Province);
            return TranslateHelper.CurrentLanguage == "Chinese" ? list.Select(r => r.Chinese) : list.Select(r => r.English);
        }

        /// <summary>
        /// 根据省份名称获取中国所有城市
        /// </summary>
        /// <param name="provinceName"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetChinaCities(string provinceName)
        {
            // Matches either the English or the Chinese name with case-sensitive ordinal
            // comparison, and the first match wins.
            RegionEntry entry = ChinaEntry.Provinces.FirstOrDefault(r => string.Equals(r.Province.English, provinceName) || string.Equals(r.Province.Chinese, provinceName));
            if (entry != null)
            {
                return TranslateHelper.CurrentLanguage == "Chinese" ? entry.Cities.Select(r => r.Chinese).ToList() : entry.Cities.Select(r => r.English).ToList();
            }

            // An unknown province gives an empty list rather than null.
            return new List<string>();
        }

        /// <summary>
        /// 根据国家名称获取其它国家的城市名称
        /// </summary>
        /// <param name="countryName"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetOtherCountryCities(string countryName)
        {
            OtherCountryEntry entry = OtherEntries.FirstOrDefault(c => string.Equals(c.Country.English, countryName) || string.Equals(c.Country.Chinese, countryName));
            if (entry != null)
            {
                // Cities are sorted by the name in the output language.
                return TranslateHelper.CurrentLanguage == "Chinese" ?
                    entry.Cities.OrderBy(x => x.Chinese).Select(r => r.Chinese).ToList()
                    : entry.Cities.OrderBy(x => x.English).Select(r => r.English).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// 根据当前语言获取国家名称
        /// </summary>
        /// <param name="countryName"></param>
        /// <returns></returns>
        public static string GetCountryName(string countryName)
        {
            string country = string.Empty;
            // Only these two exact spellings reach ChinaEntry; any other spelling of China is
            // searched in OtherEntries and yields an empty string.
            if (countryName == "中国" || countryName == "China")
            {
                //因为中国是国际用户最新添加，因此无法从国家的数据合集中找到            
                country = TranslateHelper.CurrentLanguage == "Chinese" ? ChinaEntry.Country.Chinese : ChinaEntry.Country.English;
            }
            else
            {
                OtherCountryEntry entry = OtherEntries.FirstOrDefault(c => string.Equals(c.Country.English, countryName) || string.Equals(c.Country.Chinese, countryName));
                if (entry != null)
                {
                    country = TranslateHelper.CurrentLanguage == "Chinese" ? entry.Country.Chinese : entry.Country.English;
                }
            }

            // Stays empty when no country matches.
            return country;
        }

        /// <summary>
        /// 根据当前语言获取中国省份名称
        /// </summary>
        /// <param name="provinceName"></param>
        /// <returns></returns>
        public static string GetChinaProvinceName(string provinceName)
        {
            RegionEntry entry = ChinaEntry.Provinces.FirstOrDefault(r => string.Equals(r.Province.English, provinceName) || string.Equals(r.Province.Chinese, provinceName));

            if (entry == null)
            {
                return string.Empty;
            }

            return TranslateHelper.CurrentLanguage == "Chinese" ? entry.Province.Chinese : entry.Province.English;
        }

        /// <summary>
        /// 根据当前语言获取中国城市名称
        /// </summary>
        /// <param name="provinceName"></param>
        /// <param name="cityName"></param>
        /// <returns></returns>
        public static string GetChinaCityName(string provinceName, string cityName)
        {
            string city = string.Empty;

            // If the province is unknown, city keeps its empty initial value, so both an unknown
            // province and an unknown city return an empty string.
            RegionEntry entry = ChinaEntry.Provinces.FirstOrDefault(r => string.Equals(r.Province.English, provinceName) || string.Equals(r.Province.Chinese, provinceName));

            if (entry != null)
            {
                RegionData region = entry.Cities.FirstOrDefault(r => string.Equals(r.English, cityName) || string.Equals(r.Chinese, cityName));

                if (region == null)
                {
                    return string.Empty;
                }
                city = TranslateHelper.CurrentLanguage == "Chinese" ? region.Chinese : region.English;
            }

            return city;
        }

        /// <summary>
        /// 根据当前语言获取其它国家城市名称
        /// </summary>
        /// <param name="countryName"></param>
        /// <param name="cityName"></param>
        /// <returns></returns>
        public static string GetOtherCountryCityName(string countryName, string cityName)
        {
            string city = string.Empty;

            OtherCountryEntry entry = OtherEntries.FirstOrDefault(r => string.Equals(r.Country.English, countryName) || string.Equals(r.Country.Chinese, countryName));

            if (entry != null)
            {
                RegionData region = entry.Cities.FirstOrDefault(r => string.Equals(r.English, cityName) || string.Equals(r.Chinese, cityName));

                if (region == null)
                {
                    return string.Empty;
                }

                city = TranslateHelper.CurrentLanguage == "Chinese" ? region.Chinese : region.English;
            }

            return city;
        }

        /// <summary>
        /// 获取Country的Key，服务器端需要的是英语
        /// </summary>
        /// <param name="country"></param>
        /// <returns></returns>
        public static string GetCountryKey(string country)
        {
            // In English mode the input is returned unchanged and is not checked against the data.
            if (TranslateHelper.CurrentLanguage == "English")
            {
                return country;
            }

            // Only the Chinese spelling is special-cased; "China" passed in Chinese mode goes to
            // OtherEntries and returns empty.
            if (country == "中国")
            {
                return ChinaEntry.Country.English;
            }
            else
            {
                // The null-conditional and ?? turn an unknown country into an empty string.
                return OtherEntries.FirstOrDefault(r => string.Equals(r.Country.English, country) || string.Equals(r.Country.Chinese, country))?.Country.English ?? string.Empty;
            }
        }

        /// <summary>
        /// 获取中国省份的Key，服务器端需要的是英语
        /// </summary>
        /// <param name="provinceName"></param>
        /// <returns></returns>
        public static string GetChinaProvinceKey(string provinceName)
        {
            if (TranslateHelper.CurrentLanguage == "English")
            {
                return provinceName;
            }

            // Unlike GetChinaProvinceName, this matches only the Chinese name, so an English
            // province name passed in Chinese mode returns empty.
            RegionEntry entry = ChinaEntry.Provinces.FirstOrDefault(r => string.Equals(r.Province.Chinese, provinceName));

            if (entry == null)
            {
                return string.Empty;
            }

            return entry.Province.English;
        }

        /// <summary>
        /// 获取中国城市的Key，服务器端需要的是英语
        /// </summary>
        /// <param name="provinceName"></param>
        /// <param name="cityName"></param>
        /// <returns></returns>
        public static string GetChinaCityKey(string provinceName, string cityName)
        {
            if (TranslateHelper.CurrentLanguage == "English")
            {
                return cityName;
            }

            // Province and city are both matched by their Chinese names only, for the same reason
            // as in GetChinaProvinceKey.
            RegionEntry entry = ChinaEntry.Provinces.FirstOrDefault(r => string.Equals(r.Province.Chinese, provinceName));

            if (entry != null)
            {
                RegionData region = entry.Cities.FirstOrDefault(r => string.Equals(r.Chinese, cityName));

                if (region == null)
                {
                    return string.Empty;
                }
                return region.English;
            }

            return string.Empty;
        }

        /// <summary>
        /// 读取文件并反序列化成对象
        /// </summary>
        public static void LoadData()
        {
            try
            {
                // ReadFile returns an empty string when the resource is missing, and that string
                // is handed to the deserializer as is.
                Countries = JsonHelper.DeserializerJsonResult<CountryInfo>(ReadFile());
                foreach (OtherCountryInfo item in Countries.OtherCoutries)
                {
                    // Cities is a deferred Select, so each enumeration builds new RegionData
                    // objects from item.Cities.
                    OtherCountryEntry other = new OtherCountryEntry() { Country = new RegionData(item.Country), Cities = item.Cities.Select(c => new RegionData(c)) };
                    OtherEntries.Add(other);
                }
                // China is built after the other countries, so an exception in the loop leaves
                // ChinaEntry null.
                ChinaEntry = new ChinaCountryEntry()
                {
                    Country = new RegionData(Countries.ChineseInfo.Country),
                    Provinces = Countries.ChineseInfo.Provinces.Select(x => new RegionEntry() { Province = new RegionData(x.Province), Cities = x.Cities.Select(u => new RegionData(u)) })
                };

            }
            catch (System.Exception e)
            {
                // The exception is caught and its message stored in an unused local, so the fields
                // keep whatever was set before the throw.
                string msg = e.Message;
            }
        }

        /// <summary>
        /// 根据文件名读取Json文件并返回字符串
        /// </summary>
        /// <returns></returns>
        private static string ReadFile()
        {
            Assembly executingAssembly = typeof(RegionHelper).GetTypeInfo().Assembly;
            string assName = executingAssembly.GetName().Name;
            // The resource name is the assembly name plus the path in dot form; for an assembly
            // named "App" it is "App.Common.Regions.Region.json", and it must match the embedded
            // resource exactly.
            string streamString = $"{assName}.Common.Regions.Region.json";
            StringBuilder buff = new StringBuilder();
            using (Stream resource = executingAssembly.GetManifestResourceStream(streamString))
            {
                // A missing resource leaves buff empty, so the method returns "" instead of
                // throwing.
                if (resource != null)
                {
                    string rheReader = new StreamReader(resource).ReadToEnd();
                    buff.Append(rheReader);
                }
            }

            return buff.ToString();
        }

        /// <summary>
        /// 获取地址的显示名称：
        /// key格式：国家|省|市
        /// 显示名称格式：国家|省|市在中国
        ///          或： 国家|市在其它国家
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public static string GetResionDisplayName(string region)
        {
            // Null, empty or pipe-free strings are returned unchanged.
            if (!string.IsNullOrEmpty(region) && region.Contains("|"))
            {
                string[] regionStr = region.Split(new string[] { "|" }, System.StringSplitOptions.None);
                // Only three-part keys are translated; for example "A|B" or "A|B|C|D" comes back
                // unchanged.
                if (regionStr.Length == 3)
                {
                    string country = GetCountryName(regionStr[0]);

                    // GetCountryName returns China in the current language, so both spellings are
                    // checked here.
                    if (country == "中国" || country == "China")
                    {
                        string province = RegionHelper.GetChinaProvinceName(regionStr[1]);
                        string city = RegionHelper.GetChinaCityName(regionStr[1], regionStr[2]);
                        // Failed lookups leave empty segments, so a China key whose province and
                        // city are both unknown becomes "China||" in English mode.
                        region = $"{country}|{province}|{city}";
                    }
                    else
                    {
                        // Other countries have no province level, so the middle segment is
                        // dropped: "X|ignored|Y" becomes "country|city" with both parts
                        // translated.
                        string city = RegionHelper.GetOtherCountryCityName(regionStr[0], regionStr[2]);
                        region = $"{country}|{city}";
                    }
                }
            }

            return region;
        }

    }
}
