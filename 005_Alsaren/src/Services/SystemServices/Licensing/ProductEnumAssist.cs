/*
 * Converts product enum values to and from a two-byte form (a mask byte and an id byte) and into a
 * display string. Values 0 to 163 travel as the mask alone. Larger values become a series flag
 * plus an offset from that series' start, using the series table built in the static constructor.
 * Decode, Encode and GetDisplayProductId all read that table. Its ranges do not overlap, so at
 * most one series matches a given value, and the order of the dictionary's entries does not change
 * any result.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Alsaren.Services.SystemServices.Licensing
{
    public static class ProductEnumAssist
    {
        /// <summary>
        /// One inclusive range [RangeStart, RangeStart + rangeLength]. The default length of 255
        /// keeps every offset within a byte; for the engineering series, 4294967040 + 255 =
        /// 4294967295, exactly uint.MaxValue.
        /// </summary>
        private class ProductIdSeries
        {
            public uint RangeStart { get; private set; }
            public uint RangeEnd { get; private set; }
            public byte SeriesFlag { get; private set; }
            public string SeriesPrefix { get; private set; }
            public ProductIdSeries(byte seriesFlag, string seriesPrefix, uint rangeStart, byte rangeLength = byte.MaxValue)
            {
                SeriesFlag = seriesFlag;
                SeriesPrefix = seriesPrefix;
                RangeStart = rangeStart;
                RangeEnd = rangeStart + rangeLength;
            }
        }

        /// <summary>
        /// Covers 0 to 163 (start 0, length 163), with flag 0 and an empty prefix; values in this
        /// range need no series byte.
        /// </summary>
        private static readonly ProductIdSeries Series0;

        public const uint Series1Start = 4096;
        public const uint SeriesEngineeringStart = 4294967040;
        public const uint SeriesOldExtendedStart = 256;
        public const uint SeriesMALUSStart = 512;
        public const uint SeriesOLIVEStart = 768;

        /// <summary>
        /// Keyed by flag byte. The starts 256, 512, 768, 4096 and 4294967040 give the ranges
        /// 256–511, 512–767, 768–1023, 4096–4351 and 4294967040–4294967295, none of which overlap.
        /// </summary>
        static ProductEnumAssist()
        {
            Series0 = new ProductIdSeries(0, string.Empty, 0, 163);
            NewSeriesMap = new Dictionary<byte, ProductIdSeries>();
            NewSeriesMap[200] = new ProductIdSeries(200, "dbg", SeriesEngineeringStart);
            NewSeriesMap[240] = new ProductIdSeries(240, "a", Series1Start);
            NewSeriesMap[199] = new ProductIdSeries(199, string.Empty, SeriesOldExtendedStart);
            NewSeriesMap[208] = new ProductIdSeries(208, string.Empty, SeriesMALUSStart);
            NewSeriesMap[209] = new ProductIdSeries(209, string.Empty, SeriesOLIVEStart);
        }

        /// <summary>
        /// A mask of 163 or less is the value itself, and newProductId is ignored. Otherwise the
        /// mask must be a series flag and the id must be nonzero; for example, mask 240 with id 5
        /// gives 4096 + 5 = 4101. Any other mask, or an id of 0, gives Undefined.
        /// </summary>
        public static ProductEnum Decode(byte productMask, byte newProductId)
        {
            if (productMask <= Series0.RangeEnd)
            {
                return (ProductEnum)productMask;
            }

            ProductIdSeries series;
            if (NewSeriesMap.TryGetValue(productMask, out series))
            {
                if (newProductId > 0)
                {
                    return (ProductEnum)(series.RangeStart + newProductId);
                }
            }

            return ProductEnum.Undefined;
        }

        /// <summary>
        /// For example, 42 becomes (42, 0), and 4101 falls in 4096–4351, so it becomes (240, 5). A
        /// value in no range, such as 200, leaves both outputs at 0.
        /// </summary>
        public static void Encode(ProductEnum productEnum,
            out byte productMask, out byte newProductId)
        {
            productMask = 0;
            newProductId = 0;
            var value = (uint)productEnum;

            if (value <= Series0.RangeEnd)
            {
                productMask = (byte)value;
                newProductId = 0;
            }
            else
            {
                foreach (var item in NewSeriesMap)
                {
                    var seriesTmp = item.Value;
                    if (value >= seriesTmp.RangeStart
                        && value <= seriesTmp.RangeEnd)
                    {
                        productMask = seriesTmp.SeriesFlag;
                        newProductId = (byte)(value - seriesTmp.RangeStart);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prefixed series show the offset after the prefix (4101 gives "a5", 4294967050 gives
        /// "dbg10"). Unprefixed series show the full value (520 gives "520"). Values of 163 or less
        /// show as themselves, and an unmatched value gives "0". Invariant culture keeps the digits
        /// the same in every locale.
        /// </summary>
        public static string GetDisplayProductId(ProductEnum productEnum)
        {
            uint displayProductId = 0;
            string prefix = string.Empty;

            var documentId = (uint)productEnum;
            if (documentId <= Series0.RangeEnd)
            {
                displayProductId = documentId;
                prefix = Series0.SeriesPrefix;
            }
            else
            {
                foreach (var item in NewSeriesMap)
                {
                    var seriesTmp = item.Value;
                    if (documentId >= seriesTmp.RangeStart
                        && documentId <= seriesTmp.RangeEnd)
                    {
                        if (!string.IsNullOrEmpty(seriesTmp.SeriesPrefix))
                        {
                            displayProductId = (byte)(documentId - seriesTmp.RangeStart);
                        }
                        else
                        {
                            displayProductId = documentId;
                        }
                        prefix = seriesTmp.SeriesPrefix;
                        break;
                    }
                }
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, displayProductId);
        }

        /// <summary>
        /// Although declared after the static constructor, this static readonly field is assigned
        /// there, before any public method can read it.
        /// </summary>
        private static readonly Dictionary<byte, ProductIdSeries> NewSeriesMap;
    }
}
