/*
 * Holds report print settings and converts them to and from a single line of text. ToString writes
 * Key:value pairs joined by ';', with the two enums as integers, and FromString reads that form
 * back onto the current instance key by key. Clone, Equals and GetHashCode copy or compare the
 * same seven properties.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Modules.ArchiveModule.View.Reports.Templates;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    class ReportConfiguration
    {
        public string TemplateName { get; set; }
        public int NumberOfCopies { get; set; }
        public int NumberOfDicomCopies { get; set; }
        public int ColumnCount { get; set; }
        public bool IsUseBlackBackground { get; set; }
        public ReportImageSizeEnum ReportImageSize { get; set; }
        public PrintFormat PrintFormat { get; set; }


        public ReportConfiguration()
        {
            // These defaults remain for any key that FromString does not find.
            TemplateName = string.Empty;
            NumberOfCopies = 1;
            NumberOfDicomCopies = 1;
            ColumnCount = 2;
            ReportImageSize = ReportImageSizeEnum.Middle;
            IsUseBlackBackground = true;
            PrintFormat = (PrintFormat)(-1); // Format_NONE: no format chosen, so a format list falls back to its first
        }
        public override string ToString()
        {
            // With the defaults the line starts "TemplateName:;NumberOfCopies:1;ColumnCount:2" and
            // ends "IsUseBlackBackground:True;PrintFormat:-1;NumberOfDicomCopies:1". TemplateName
            // must not contain ';' or ':', or its pair will not read back.
            string strSetting = string.Format("TemplateName:{0};NumberOfCopies:{1};ColumnCount:{2};ReportImageSize:{3};IsUseBlackBackground:{4};PrintFormat:{5};NumberOfDicomCopies:{6}",
                TemplateName, NumberOfCopies, ColumnCount, (int)ReportImageSize, IsUseBlackBackground, (int)PrintFormat, NumberOfDicomCopies);
            return strSetting;
        }
        /// <summary>
        /// For a plain ReportConfiguration the copy is Equal to the source, since all seven
        /// properties are set.
        /// </summary>
        public virtual ReportConfiguration Clone()
        {
            var reportSetting = new ReportConfiguration()
            {
                TemplateName = TemplateName,
                NumberOfCopies = NumberOfCopies,
                ColumnCount = ColumnCount,
                ReportImageSize = ReportImageSize,
                IsUseBlackBackground = IsUseBlackBackground,
                PrintFormat = PrintFormat,
                NumberOfDicomCopies = NumberOfDicomCopies,

            };
            return reportSetting;
        }

        /// <summary>
        /// Pieces that do not split into exactly two parts, such as an empty trailing piece or a
        /// value containing ':', are skipped. Unknown keys are ignored, key names match
        /// case-sensitively, and missing keys keep their current values.
        /// </summary>
        public virtual void FromString(string value)
        {
            try
            {
                string[] settingItems = value.Split(';');
                foreach (var settingItem in settingItems)
                {
                    string[] valueList2 = settingItem.Split(':');
                    if (valueList2.Length == 2)
                    {
                        if (valueList2[0] == "TemplateName")
                        {
                            this.TemplateName = valueList2[1];
                        }

                        if (valueList2[0] == "NumberOfCopies")
                        {
                            this.NumberOfCopies = Convert.ToInt32(valueList2[1]);
                        }
                        if (valueList2[0] == "ColumnCount")
                        {
                            this.ColumnCount = Convert.ToInt32(valueList2[1]);
                        }
                        if (valueList2[0] == "NumberOfDicomCopies")
                        {
                            this.NumberOfDicomCopies = Convert.ToInt32(valueList2[1]);
                        }
                        if (valueList2[0] == "ReportImageSize")
                        {
                            ReportImageSizeEnum printer;
                            // Enum.TryParse accepts names in any case as well as integers, so
                            // ToString's numbers read back; IsDefined then rejects integers
                            // outside the enum, which keeps the old value.
                            if (!string.IsNullOrEmpty(valueList2[1]) && Enum.TryParse(valueList2[1], true, out printer))
                            {
                                if (Enum.IsDefined(typeof(ReportImageSizeEnum), printer))
                                {
                                    this.ReportImageSize = (ReportImageSizeEnum)printer;
                                }
                            }
                        }
                        if (valueList2[0] == "PrintFormat")
                        {
                            PrintFormat printer;
                            if (!String.IsNullOrEmpty(valueList2[1]) && Enum.TryParse(valueList2[1], true, out printer))
                            {
                                if (Enum.IsDefined(typeof(PrintFormat), printer))
                                {
                                    this.PrintFormat = (PrintFormat)printer;
                                }
                            }
                        }

                        if (valueList2[0] == "IsUseBlackBackground")
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any case, which
                            // matches bool.ToString output; other text throws into the catch.
                            this.IsUseBlackBackground = Convert.ToBoolean(valueList2[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null value or a non-numeric count ends parsing here without rethrowing; keys
                // read before the failure stay applied, later ones do not.
                Logger.WriteLineError("Exception when bulid ReportConfiguration ,detail {0} ", ex);
            }
        }
        /// <summary>
        /// Compares the seven properties that ToString writes; the string == is an ordinal
        /// comparison.
        /// </summary>
        public bool Equals(ReportConfiguration other)
        {
            return TemplateName == other.TemplateName
                    && NumberOfCopies == other.NumberOfCopies
                    && ColumnCount == other.ColumnCount
                    && ReportImageSize == other.ReportImageSize
                    && PrintFormat == other.PrintFormat
                    && NumberOfDicomCopies == other.NumberOfDicomCopies
                    && IsUseBlackBackground == other.IsUseBlackBackground;

        }

        public override int GetHashCode()
        {
            unchecked
            {
                // XOR of the same seven values that Equals compares, so equal settings always hash
                // the same.
                return TemplateName.GetHashCode()
                       ^ NumberOfCopies.GetHashCode()
                       ^ ColumnCount.GetHashCode()
                       ^ ReportImageSize.GetHashCode()
                       ^ PrintFormat.GetHashCode()
                       ^ NumberOfDicomCopies.GetHashCode()
                       ^ IsUseBlackBackground.GetHashCode()
                            ;
            }


        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so a subclass instance never equals a base instance
            // even when every property matches.
            if (obj.GetType() != GetType()) return false;
            return Equals((ReportConfiguration)obj);
        }
    }
}
