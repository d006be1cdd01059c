/*
 * Keeps trial periods for licensed features and for the machine as a whole. TrialLicence packs a
 * start date and a ValidPeriodEnum into 24 bits (three bytes), stored as offsets from year 2010,
 * month 1, day 1. TrialLicenceManager encodes and decodes those bytes. It also keeps TrialFeature
 * entries plus one machine-level licence in a single XML file. SaveTrialLicence and
 * RemoveTrialLicence each load the whole file, change the list in memory and rewrite the file, so
 * callers set TrialFeatureNames or ActiveFeatureNames first. Loading and saving log their failures
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.SystemServices.Licensing
{
    /// <summary>
    /// One feature's trial entry as kept in the XML file. The entry counts as licensed once a start
    /// date is set, whatever its expiry.
    /// </summary>
    public class TrialFeature:OptionalFeature
    {
        /// <summary>
        /// DateTime.MinValue marks "no start date"; ExpiredDate and HasValidLicence both test
        /// against it.
        /// </summary>
        private DateTime _startDate = DateTime.MinValue;

        // for debug
        public string StartDateStr
        {
            get{ return _startDate.ToShortDateString();}
        }
        /// <summary>
        /// Goes through ExpiredDate, so it throws FormatException while no start date is set. For
        /// an Unlimited period it shows the date of DateTime.MaxValue.
        /// </summary>
        public string ExpiredDateStr{ get { return ExpiredDate.ToShortDateString(); } }

        /// <summary>
        /// Saved and loaded as the integer in the Value attribute.
        /// </summary>
        public ValidPeriodEnum ValidPeriod { get; set; }

        public bool UnlimitedValidPeriod
        {
            // Unlimited shares value 0 with Forever, so either name makes this true, and so does a
            // default-initialised ValidPeriod.
            get { return ValidPeriod.Equals(ValidPeriodEnum.Unlimited); }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        /// <summary>
        /// Round-trips through the HasChecked attribute. SaveTrialLicence(command, licence) resets
        /// it to false for every feature it touches.
        /// </summary>
        public bool HasChecked { get; set; }

        /// <summary>
        /// Computed on each read from StartDate and ValidPeriod through TrialLicence.To. An unset
        /// start throws FormatException, and an undefined period throws InvalidOperationException
        /// from To.
        /// </summary>
        public DateTime ExpiredDate
        {
            get
            {
                if (StartDate.Equals(DateTime.MinValue))
                {
                    throw new FormatException();
                }
                return TrialLicence.To(StartDate, ValidPeriod);
            }
        }

        /// <summary>
        /// Checks only that a start date was set. It never compares ExpiredDate with the current
        /// time, so an expired trial still returns true.
        /// </summary>
        public bool HasValidLicence()
        {
            return HasValidStartDate();
        }

        private bool HasValidStartDate()
        {
            return _startDate != DateTime.MinValue;
        }

        /// <summary>
        /// Written as its integer value, and preferred over Name when the file is read back.
        /// </summary>
        public FeatureEnum Id { get; set; }
    }

    /// <summary>
    /// Packed trial licence: a start date plus a validity period, laid out in bits by the constants
    /// below.
    /// </summary>
    public class TrialLicence
    {

        #region Fields
        /// <summary>
        /// Layout: year offset is 8 bits at bit 0, month offset 4 bits at bit 8, day offset 5 bits
        /// at bit 12, period 5 bits at bit 17, then 2 reserved bits. That gives 24 bits, or three
        /// bytes. If the lengths stop summing to MaxBitsLen, EncodeDirectly throws.
        /// </summary>
        public const int MaxBitsLen = 24;
        public const int MaxBytesLen = 3;

        public const int YearOffsetBitsLen = 8;
        public const int MonthOffsetBitsLen = 4;
        public const int DayOffsetBitsLen = 5;
        public const int ValidPeriodBitsLen = 5;
        public const int ReservedBitsLen = 2;

        public const int YearOffsetBitsShift = 0;
        public const int MonthOffsetBitsShift = YearOffsetBitsShift + YearOffsetBitsLen;
        public const int DayOffsetBitsShift = MonthOffsetBitsShift + MonthOffsetBitsLen;
        public const int ValidPeriodBitsShift = DayOffsetBitsShift + DayOffsetBitsLen;

        /// <summary>
        /// Offsets are counted from these bases. The year offset must fit one byte, so encodable
        /// start years run from 2010 to 2265; a later year makes Convert.ToByte throw
        /// OverflowException during encoding.
        /// </summary>
        public const int YearBase = 2010;
        public const int MonthBase = 1;
        public const int DayBase = 1;

        /// <summary>
        /// Expiry that To returns for an Unlimited period.
        /// </summary>
        public static DateTime Unlimited = DateTime.MaxValue;

        #endregion Fields

        #region Properties
        public DateTime StartDateTime { get; set; }
        public ValidPeriodEnum ValidPeriod { get; set; }

        public bool UnlimitedValidPeriod
        {
            get { return ValidPeriod.Equals(ValidPeriodEnum.Unlimited); }
        }

        /// <summary>
        /// Offset from YearBase. A start year of 2015 gives 5, while a year before 2010 gives a
        /// negative number and CheckOffset throws FormatException.
        /// </summary>
        public int YearOffset
        {
            get
            {
                int yearOffset = StartDateTime.Year - TrialLicence.YearBase;
                CheckOffset(yearOffset);
                return yearOffset;
            }
        }
        /// <summary>
        /// Month and day offsets are zero-based: month 3 gives 2 and day 20 gives 19. They cannot
        /// be negative for a valid DateTime and fit their 4 and 5 bits, at most 11 and 30.
        /// </summary>
        public int MonthOffset
        {
            get
            {
                int monthOffset = StartDateTime.Month - TrialLicence.MonthBase;
                CheckOffset(monthOffset);
                return monthOffset;
            }
        }
        public int DayOffset
        {
            get
            {
                int dayOffset = StartDateTime.Day - TrialLicence.DayBase;
                CheckOffset(dayOffset);
                return dayOffset;
            }
        }
        /// <summary>
        /// Saved as the value of the root's machineTrialLicense attribute, and set only through the
        /// constructor.
        /// </summary>
        public bool IsStartUse { get; private set; }
        #endregion Properties

        #region ctr
        /// <summary>
        /// Defaults to true. DecodeTrialLicence and the load default pass true, so only a stored
        /// machine attribute reading false makes it false.
        /// </summary>
        public TrialLicence(bool isStartUse = true)
        {
            IsStartUse = isStartUse;
        }
        #endregion ctr

        private void CheckOffset(int offset)
        {
            if (offset < 0)
            {
                throw new FormatException("invlid StartDateTime");
            }
        }

        /// <summary>
        /// Adds the period to the given start. Months and years use AddMonths and AddYears, which
        /// clamp to the end of a shorter month, so a start on the 31st plus OneMonth can end on the
        /// 30th or earlier. Days use AddDays. Unlimited returns DateTime.MaxValue. Any other
        /// number, such as 7 to 11 or above 17, throws InvalidOperationException.
        /// </summary>
        public static DateTime To(DateTime now, ValidPeriodEnum validPeriod)
        {
            DateTime dt;

            switch (validPeriod)
            {
                case ValidPeriodEnum.OneMonth:
                    dt = now.AddMonths(1);
                    break;
                case ValidPeriodEnum.TwoMonth:
                    dt = now.AddMonths(2);
                    break;
                case ValidPeriodEnum.ThreeMonth:
                    dt = now.AddMonths(3);
                    break;
                case ValidPeriodEnum.FourMonth:
                    dt = now.AddMonths(4);
                    break;
                case ValidPeriodEnum.FiveMonth:
                    dt = now.AddMonths(5);
                    break;
                case ValidPeriodEnum.SixMonth:
                    dt = now.AddMonths(6);
                    break;
                case ValidPeriodEnum.OneYear:
                    dt = now.AddYears(1);
                    break;
                case ValidPeriodEnum.ThreeDays:
                    dt = now.AddDays(3);
                    break;
                case ValidPeriodEnum.SevenDays:
                    dt = now.AddDays(7);
                    break;
                case ValidPeriodEnum.TenDays:
                    dt = now.AddDays(10);
                    break;
                case ValidPeriodEnum.FifteenDays:
                    dt = now.AddDays(15);
                    break;
                case ValidPeriodEnum.TwentyDays:
                    dt = now.AddDays(20);
                    break;
                case ValidPeriodEnum.Unlimited:
                    dt = Unlimited;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            return dt;
        }

        /// <summary>
        /// Maps each period to its display resource key. The same values throw here as in To, so
        /// both switches need a case for any new ValidPeriodEnum member.
        /// </summary>
        public static string ToPeriodString(ValidPeriodEnum validPeriod)
        {
            string desc;
            switch (validPeriod)
            {

                case ValidPeriodEnum.OneMonth:
                    desc = "ValidPeriod_OneMonth";
                    break;
                case ValidPeriodEnum.TwoMonth:
                    desc = "ValidPeriod_TwoMonth";
                    break;
                case ValidPeriodEnum.ThreeMonth:
                    desc = "ValidPeriod_ThreeMonth";
                    break;
                case ValidPeriodEnum.FourMonth:
                    desc = "ValidPeriod_FourMonth";
                    break;
                case ValidPeriodEnum.FiveMonth:
                    desc = "ValidPeriod_FiveMonth";
                    break;
                case ValidPeriodEnum.SixMonth:
                    desc = "ValidPeriod_SixMonth";
                    break;
                case ValidPeriodEnum.OneYear:
                    desc = "ValidPeriod_OneYear";
                    break;
                case ValidPeriodEnum.ThreeDays:
                    desc = "ValidPeriod_ThreeDays";
                    break;
                case ValidPeriodEnum.SevenDays:
                    desc = "ValidPeriod_SevenDays";
                    break;
                case ValidPeriodEnum.TenDays:
                    desc = "ValidPeriod_TenDays";
                    break;
                case ValidPeriodEnum.FifteenDays:
                    desc = "ValidPeriod_FifteenDays";
                    break;
                case ValidPeriodEnum.TwentyDays:
                    desc = "ValidPeriod_TwentyDays";
                    break;
                case ValidPeriodEnum.Unlimited:
                    desc = "ValidPeriod_Unlimited";
                    break;
                default:
                    throw new InvalidOperationException();
            }
            return desc;
        }
    }

    /// <summary>
    /// Converts TrialLicence to and from its three-byte form and reads and writes the trial XML
    /// file. TrialFeatureNames and ActiveFeatureNames are inputs the caller fills before saving or
    /// removing.
    /// </summary>
    public class TrialLicenceManager
    {
        /// <summary>
        /// Single file for every trial entry; each save replaces its whole content.
        /// </summary>
        private const string AvailableFeaturesLicenceFilePath = @"D:/TrialFeaturesLicence.dat";
        private const string RootElementName = "TrialFeaturesLicence";
        private const string SubElementName = "TrialFeature";
        private const string SubElementAttrName = "Name";
        private const string SubElementAttrStartDate = "StartDate";
        private const string SubElementAttrHasChecked = "HasChecked";
        /// <summary>
        /// Feature elements and the root both store the period under the attribute name Value, as
        /// the integer of ValidPeriodEnum.
        /// </summary>
        private const string SubElementAttrValidPeriod = "Value";

        public List<TrialFeature> TrialFeatures { get; set; }
        internal List<FeatureEnum> TrialFeatureNames { get; set; }
        internal List<FeatureEnum> ActiveFeatureNames { get; set; }

        public byte[] EncodeTrialLicence(TrialLicence licence)
        {
            byte[] bits = EncodeDirectly(licence);
            return bits;
        }

        /// <summary>
        /// Builds the bits in layout order. It takes all 8 bits of the year offset, then the last
        /// 4, 5 and 5 elements of the bool arrays ByteUtil.BytesToBools returns for month, day and
        /// period, then 2 false reserved bits. Example: year offset 5, month offset 2, day offset
        /// 19 and SevenDays (14) each fill their own slot.
        /// </summary>
        private byte[] EncodeDirectly(TrialLicence licence)
        {
            // start from left side
            // per field in per byte

            byte yearOffset = Convert.ToByte(licence.YearOffset);
            // convert yearOffest to bool Array.
            bool[] yearOffsetBools = ByteUtil.BytesToBools(new[] { yearOffset });

            byte mothOffset = Convert.ToByte(licence.MonthOffset);
            // convert mothOffset to bool Array.
            bool[] monthOffsetBools = ByteUtil.BytesToBools(new[] { mothOffset });
            int len = TrialLicence.MonthOffsetBitsLen;
            int skip = monthOffsetBools.Length - len;
            monthOffsetBools = monthOffsetBools.Skip(skip).Take(len).ToArray();

            byte dayOffset = Convert.ToByte(licence.DayOffset);
            // convert dayOffset to bool Array.
            bool[] dayOffsetBools = ByteUtil.BytesToBools(new[] { dayOffset });
            len = TrialLicence.DayOffsetBitsLen;
            skip = dayOffsetBools.Length - len;
            dayOffsetBools = dayOffsetBools.Skip(skip).Take(len).ToArray();

            byte validPeriod = Convert.ToByte(licence.ValidPeriod);
            // convert validPeriod to bool Array.
            bool[] validPeriodBools = ByteUtil.BytesToBools(new[] { validPeriod });
            len = TrialLicence.ValidPeriodBitsLen;
            skip = validPeriodBools.Length - len;
            validPeriodBools = validPeriodBools.Skip(skip).Take(len).ToArray();

            bool[] reservedBools = new bool[TrialLicence.ReservedBitsLen];

            bool[] bits = yearOffsetBools.Concat(monthOffsetBools).Concat(dayOffsetBools).Concat(validPeriodBools).Concat(reservedBools).ToArray();

            // Guards the layout constants: if the field lengths do not add up to MaxBitsLen, it
            // throws instead of producing a wrong-sized licence.
            if (!bits.Length.Equals(TrialLicence.MaxBitsLen))
            {
                throw new InvalidOperationException("wrong encode.");
            }

            return ByteUtil.BoolsToBytes(bits);
        }

        /// <summary>
        /// Reverses EncodeDirectly. It demands exactly three bytes (ArgumentException otherwise),
        /// cuts the bits at each field's shift and length, and turns each slice back into a number
        /// through ByteUtil.BoolsToBytes.
        /// </summary>
        public TrialLicence DecodeTrialLicence(byte[] bytes)
        {
            if (!bytes.Length.Equals(TrialLicence.MaxBytesLen))
            {
                throw new ArgumentException("wrong bytes.");
            }
            bool[] bits = ByteUtil.BytesToBools(bytes);

            byte[] temp_bytes = null;
            int take = 0, skip = 0;

            // yearOffset
            take = TrialLicence.YearOffsetBitsLen;
            skip = TrialLicence.YearOffsetBitsShift;
            temp_bytes = ByteUtil.BoolsToBytes(bits.Skip(skip).Take(take).ToArray());
            int yearOffset = Convert.ToInt32(temp_bytes[0]);

            // monthOffset
            take = TrialLicence.MonthOffsetBitsLen;
            skip = TrialLicence.MonthOffsetBitsShift;
            temp_bytes = ByteUtil.BoolsToBytes(bits.Skip(skip).Take(take).ToArray());
            int monthOffset = Convert.ToInt32(temp_bytes[0]);

            // dayOffset
            take = TrialLicence.DayOffsetBitsLen;
            skip = TrialLicence.DayOffsetBitsShift;
            temp_bytes = ByteUtil.BoolsToBytes(bits.Skip(skip).Take(take).ToArray());
            int dayOffset = Convert.ToInt32(temp_bytes[0]);

            // validPeriod
            take = TrialLicence.ValidPeriodBitsLen;
            skip = TrialLicence.ValidPeriodBitsShift;
            temp_bytes = ByteUtil.BoolsToBytes(bits.Skip(skip).Take(take).ToArray());
            // Cast with no range check, so an undefined number fails only later, when To or
            // ToPeriodString is called.
            var validPeriod = (ValidPeriodEnum)Convert.ToInt32(temp_bytes[0]);

            // int-> date
            DateTime startDateTime = new DateTime(TrialLicence.YearBase + yearOffset,
                TrialLicence.MonthBase + monthOffset, TrialLicence.DayBase + dayOffset);

            // The DateTime constructor just above throws ArgumentOutOfRangeException for an
            // impossible decoded date; for example, a month offset of 12 gives month 13. The
            // returned licence is always marked as started.
            return new TrialLicence(true) { StartDateTime = startDateTime, ValidPeriod = validPeriod };
        }

        /// <summary>
        /// Updates the file for each feature in TrialFeatureNames. An existing entry with the same
        /// Id gets the new start date and period, and a missing one is appended with its
        /// description as Name. Both are marked unchecked. Returns false only for a null licence.
        /// Write errors are logged inside the static overload, so true does not prove the file
        /// changed.
        /// </summary>
        public bool SaveTrialLicence(ProductMeta.LicenseEncodingCommand command, TrialLicence licence)
        {
            if (licence == null)
            {
                return false;
            }

            TrialLicence machineTrialLicense;
            List<TrialFeature> trialFeatures = LoadTrialLicence(out machineTrialLicense);

            // value changed feature
            if (TrialFeatureNames != null)
            {
                // Matching is by Id. A feature listed twice in TrialFeatureNames is appended once,
                // then updated by its second occurrence.
                foreach (var feature in TrialFeatureNames)
                {
                    var id = feature;
                    var trialFeature = trialFeatures.FirstOrDefault(x => x.Id == id);
                    if (trialFeature != null)
                    {
                        trialFeature.ValidPeriod = licence.ValidPeriod;
                        trialFeature.StartDate = licence.StartDateTime;
                        trialFeature.Id = id;
                        trialFeature.HasChecked = false;
                    }
                    else
                    {
                        // new append to latest
                        TrialFeature tf = new TrialFeature
                        {
                            Id = id,
                            Name = ProductMeta.GetFeatureDesc(feature),
                            StartDate = licence.StartDateTime,
                            ValidPeriod = licence.ValidPeriod,
                            HasChecked = false
                        };
                        trialFeatures.Add(tf);
                    }
                }
            }
            // Only the MachineTrialMode command replaces the machine-level licence. Other commands
            // rewrite the file with the machine licence just loaded.
            if (command == ProductMeta.LicenseEncodingCommand.MachineTrialMode)
            {
                machineTrialLicense = licence;
            }
            SaveTrialLicence(trialFeatures, machineTrialLicense);
            return true;
        }

        /// <summary>
        /// Drops every entry whose Id is in ActiveFeatureNames and rewrites the file with the
        /// machine licence unchanged. When ActiveFeatureNames is null the file is left alone; it
        /// returns true either way.
        /// </summary>
        public bool RemoveTrialLicence()
        {
            if (ActiveFeatureNames != null)
            {
                // Load previous licence - will not null.
                TrialLicence machineTrialLicense;
                List<TrialFeature> trialFeatures = LoadTrialLicence(out machineTrialLicense);

                // Entries for features not listed keep their dates, periods and HasChecked flags.
                var remaining = trialFeatures.Where(trialFeature => !ActiveFeatureNames.Contains(trialFeature.Id)).ToList();

                // overrides
                SaveTrialLicence(remaining, machineTrialLicense);
            }
            return true;
        }

        /// <summary>
        /// Returns the entries in file order plus the machine licence. With no file, no machine
        /// attribute, or an unreadable one, the machine licence is a started Unlimited default. Any
        /// other failure is logged, and the entries parsed up to that point are returned.
        /// </summary>
        public static List<TrialFeature> LoadTrialLicence(out TrialLicence machineTrialLicense)
        {
            machineTrialLicense = new TrialLicence(true) {ValidPeriod = ValidPeriodEnum.Unlimited};
            var features = new List<TrialFeature>();

            // A missing file is not logged; the empty list and the default machine licence are
            // returned.
            if (!File.Exists(AvailableFeaturesLicenceFilePath)) return features;

            try
            {
                // Enter network storage file zone
                using (Stream stream = ResourceStream.Read(AvailableFeaturesLicenceFilePath))
                {
                    var doc = new XmlDocument();
                    // With XmlResolver set to null, XmlDocument does not resolve external
                    // references while loading.
                    doc.XmlResolver = null;
                    doc.Load(stream);

                    XmlElement root = doc.DocumentElement;
                    // The root carries a machine licence only when SaveTrialLicence wrote a
                    // non-Unlimited period. The attribute's value is the IsStartUse flag, and
                    // StartDate and Value sit on the root in the same form as on feature elements.
                    if (root.HasAttribute("machineTrialLicense"))
                    {
                        try
                        {
                            bool isStartUse = bool.Parse(root.Attributes["machineTrialLicense"].Value);

                            TrialLicence trialLicense = new TrialLicence(isStartUse);
                            XmlAttribute startDateAttr = root.Attributes[SubElementAttrStartDate];
                            XmlAttribute validPeriodAttr = root.Attributes[SubElementAttrValidPeriod];

                            trialLicense.StartDateTime = DateTime.ParseExact(startDateAttr.Value, "yyyy-MM-dd",
                                CultureInfo.InvariantCulture);
                            trialLicense.ValidPeriod = (ValidPeriodEnum)Convert.ToInt32(validPeriodAttr.Value);

                            machineTrialLicense = trialLicense;
                        }
                        catch (Exception ex)
                        {
                            // A broken machine licence is logged and falls back to the default;
                            // the feature entries below still load.
                            Logger.WriteLineError(
                                "Failed to read machine trial mode license. ex:{0}", ex.Message);
                        }
                    }

                    foreach (XmlElement subElement in root.SelectNodes(SubElementName))
                    {
                        var startDateAttr = subElement.Attributes[SubElementAttrStartDate];
                        var validPeriodAttr = subElement.Attributes[SubElementAttrValidPeriod];
                        var hasChanged = subElement.Attributes[SubElementAttrHasChecked];


                        string desc;
                        FeatureEnum feature;
                        // An entry with an Id attribute takes its description from ProductMeta and
                        // ignores the stored Name. An entry without Id is matched by Name: one
                        // stored text maps to DICOMPackage, and names ProductMeta does not know
                        // are skipped.
                        if (subElement.HasAttribute("Id"))
                        {
                            var idAttr = subElement.Attributes["Id"];
                            int featureId = System.Int32.Parse(idAttr.Value);
                            feature = (FeatureEnum) featureId;
                            desc = ProductMeta.GetFeatureDesc(feature);
                        }

                        else
                        {
                            var descAttr = subElement.Attributes[SubElementAttrName];
                            desc = descAttr.Value;
                            // convert to new registry
                            if (desc == "DICOM Storage SCU")
                            {
                                feature = FeatureEnum.DICOMPackage;
                                desc = ProductMeta.GetFeatureDesc(feature);
                            }
                            else
                            {
                                // invalid feature
                                if (!ProductMeta.TryGetFeature(desc, out feature))
                                {
                                    continue;
                                }
                            }
                        }
                        // Dates use the invariant yyyy-MM-dd form that SaveTrialLicence writes. A
                        // malformed date or period here ends the loop through the outer catch, so
                        // later entries are not returned.
                        DateTime startDate = DateTime.ParseExact(startDateAttr.Value, "yyyy-MM-dd",
                            CultureInfo.InvariantCulture);

                        // HasChecked is true only when the attribute reads TRUE in any letter
                        // case; a missing attribute gives false.
                        var trialFeature = new TrialFeature
                        {
                            Name = desc,
                            Id = feature,
                            StartDate = startDate,
                            ValidPeriod = (ValidPeriodEnum)Convert.ToInt32(validPeriodAttr.Value),
                            HasChecked = hasChanged != null? hasChanged.Value.ToUpperInvariant() == "TRUE": false
                        };

                        features.Add(trialFeature);
                    }
                }
                // Exit network storage file zone
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to load trial license file. ex:{0}", ex);
            }
            return features;
        }

        /// <summary>
        /// Rebuilds the document from scratch and overwrites the file, so any entry not in
        /// trialFeatures is gone afterwards. Exceptions are logged, not thrown.
        /// </summary>
        public static void SaveTrialLicence(List<TrialFeature> trialFeatures, TrialLicence machineTrialLicense)
        {
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(@"<?xml version='1.0' encoding='utf-8'?><TrialFeaturesLicence/>");

                XmlElement root = doc.DocumentElement;

                // Enter network storage file zone
                if (machineTrialLicense != null)
                {
                    // root element
                    var validPeriod = machineTrialLicense.ValidPeriod;
                    // An Unlimited machine licence is not written. The default made by
                    // LoadTrialLicence therefore never reaches the file, and each later load
                    // creates the same default again.
                    if (validPeriod != ValidPeriodEnum.Unlimited)
                    {
                        root.SetAttribute("machineTrialLicense", machineTrialLicense.IsStartUse.ToString());

                        var startDate = machineTrialLicense.StartDateTime.ToString("yyyy-MM-dd");

                        root.SetAttribute(SubElementAttrStartDate, startDate);
                        root.SetAttribute(SubElementAttrValidPeriod, ((int) validPeriod).ToString());
                    }
                }

                // Entries are written in list order, which is the order LoadTrialLicence returns
                // them in.
                foreach (var feature in trialFeatures)
                {
                    // element value
                    var validPeriod = feature.ValidPeriod;
                    var startDate = feature.StartDate.ToString("yyyy-MM-dd");

                    // sub element
                    XmlElement subElement = doc.CreateElement(SubElementName);
                    // Id is written beside Name so that LoadTrialLicence can rely on the number
                    // and not on the stored description.
                    subElement.SetAttribute("Id", ((int)feature.Id).ToString());
                    subElement.SetAttribute(SubElementAttrName, feature.Name);
                    subElement.SetAttribute(SubElementAttrStartDate, startDate);
                    subElement.SetAttribute(SubElementAttrHasChecked, feature.HasChecked.ToString());
                    subElement.SetAttribute(SubElementAttrValidPeriod, ((int) validPeriod).ToString());

                    root.AppendChild(subElement);
                }
                Stream stream;
                using (Stream s = ResourceStream.Write(AvailableFeaturesLicenceFilePath,out stream))
                {
                    doc.Save(s);
                }
                // Exit network storage file zone
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to load trial license file. ex:{0}", ex);
            }
        }
    }
}
