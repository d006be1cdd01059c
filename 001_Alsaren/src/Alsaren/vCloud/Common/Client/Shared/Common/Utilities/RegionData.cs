/*
 * Holds a region name in Chinese and English, parsed from a "Chinese|English" string, plus the
 * containers that group such names into countries, provinces and cities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class RegionData
    {
        public string Chinese { get; }
        public string English { get; }

        public RegionData(string regionString)
        {
            try
            {
                var splitValue = GetSplitValues(new[] {"|"}, regionString);
                // "A|B" gives Chinese A and English B, and so does "A||B" because empty pieces are
                // removed; a single name fills both, and with three or more pieces both take the
                // first.
                if (splitValue.Count == 2)
                {
                    this.Chinese = splitValue[0];
                    this.English = splitValue[1];
                }
                else
                {
                    this.Chinese = splitValue[0];
                    this.English = splitValue[0];
                }
            }
            catch (Exception e)
            {
                // Reached for a null or empty string: with no pieces the indexing throws, and both
                // names stay null.
                var mesaage = e.Message;
            }
        }

        private IList<string> GetSplitValues(string[] separator, string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                return source.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            return new List<string>();
        }
    }

    public class RegionEntry
    {
        public RegionData Province { get; set; }
        public IEnumerable<RegionData> Cities { get; set; } 
    }

    public class OtherCountryEntry: ICountryEntry
    {
        public RegionData Country { get; set; }
        public IEnumerable<RegionData> Cities { get; set; }
    }

    /// <summary>
    /// China entries nest cities under provinces, while OtherCountryEntry lists cities directly
    /// under the country.
    /// </summary>
    public class ChinaCountryEntry : ICountryEntry
    {
        public RegionData Country { get; set; }
        public IEnumerable<RegionEntry> Provinces { get; set; }

    }
}
