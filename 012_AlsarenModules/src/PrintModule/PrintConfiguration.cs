/*
 * Holds the settings for one print request and converts them to and from a flat
 * "Name:value;Name:value" text. The constructor sets defaults, ToString writes all ten properties,
 * and FromString reads them back. FromString uses ConvertHelper, so a value that does not parse
 * falls back to a fixed default. SetProperty lets callers change four settings by a name string.
 * Clone, Equals and GetHashCode cover the same ten properties, so a clone of a plain
 * PrintConfiguration compares equal to its source.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public class PrintConfiguration
    {
        // 表示根据打印机情况
        public const String ReferToPrinter = "ReferToPrinter";
        /// <summary>
        /// this() runs first, so every default is in place before PrinterName is set.
        /// </summary>
        public PrintConfiguration(String printerName) : this()
        {
            PrinterName = printerName;
        }
        /// <summary>
        /// Page size and page type default to the ReferToPrinter marker and the provider to
        /// "Local". PrinterName stays null, and Format and Orientation keep their enum zero values.
        /// </summary>
        public PrintConfiguration()
        {
            NumberOfCopies = 1;
            IsDrawBackground = false;
            PageSize = ReferToPrinter;
            PageType = ReferToPrinter;
            NeedSaveData = false;
            ProviderName = "Local";
        }

        public String PrinterName { get; set; }
        public String ProviderName { get; set; }
        public PrintFormat Format { get; set; }
        public Int32 NumberOfCopies { get; set; }
        public Boolean IsDrawBackground { get; set; }
        public String PageSize { get; set; }
        public System.Printing.PageOrientation Orientation { get; set; }
        public Boolean IncludingPatientInfoOnSnapshot { get; set; }
        public String PageType { get; set; }
        public Boolean NeedSaveData { get; set; }
        /// <summary>
        /// Names are matched case-sensitively, and unknown names are ignored. Each value is unboxed
        /// with a direct cast, so it must hold exactly the property's type: a boxed Int64 for
        /// NumberOfCopies, or null, throws.
        /// </summary>
        public virtual void SetProperty(String name,Object value)
        {
            //  目前只支持以下的参数设置.
            //  image size(1X1,1X2,3X1,2X2,4X1,2X4,4X2,3X4,4X3,4X4),
            //  paper orientation(portrait/landscape)
            //  number of copies(1/2/3/4/5/6/7/8/9)
            //  whether do you want to print the background and comments(do not print the comments/print the comments(can't print the background, save ink))
            //  定义这些关键字，只是不想造成外部的耦合。外部并不关系我设置的是那个属性，而只是关心设置这个逻辑。这样，如果以后要修改Print的参数，外部仍然不需要修改。

            if(name == "Format")
            {
                Format = (PrintFormat)value;
            }
            if(name == "NumberOfCopies")
            {
                NumberOfCopies = (Int32)value;
            }
            if(name == "IsDrawBackground")
            {
                IsDrawBackground = (Boolean)value;
            }
            if(name == "Orientation")
            {
                Orientation = (System.Printing.PageOrientation)value;
            }
        }
        /// <summary>
        /// Enums are written as integers, and Orientation goes under the key PageOrientation, the
        /// same key FromString reads. For example, two copies gives "NumberOfCopies:2", and null
        /// strings print as empty text.
        /// </summary>
        public override String ToString()
        {
            return String.Format("PrinterName:{0};Format:{1};NumberOfCopies:{2};IsDrawBackground:{3};PageSize:{4};PageOrientation:{5};IncludingPatientInfoOnSnapshot:{6};PageType:{7};NeedSaveData:{8};ProviderName:{9}", PrinterName, (int)Format, NumberOfCopies, IsDrawBackground, PageSize, (int)Orientation, IncludingPatientInfoOnSnapshot, PageType, NeedSaveData,ProviderName);
        }
        public virtual PrintConfiguration Clone()
        {
            PrintConfiguration clone = new PrintConfiguration
                                       {
                                           PrinterName = this.PrinterName,
                                           Format = this.Format,
                                           NumberOfCopies = this.NumberOfCopies,
                                           IsDrawBackground = this.IsDrawBackground,
                                           PageSize = this.PageSize,
                                           Orientation = this.Orientation,
                                           PageType = this.PageType,
                                           IncludingPatientInfoOnSnapshot = this.IncludingPatientInfoOnSnapshot,
                                           NeedSaveData =  this.NeedSaveData,
                                           ProviderName = this.ProviderName
                                       };
            return clone;
        }
        /// <summary>
        /// Reads the text that ToString produces, and value must not be null. Properties not
        /// mentioned keep their current values, so on a fresh instance they keep the constructor
        /// defaults.
        /// </summary>
        public virtual void FromString(String value)
        {
            String[] properties = value.Split(new Char[]{';'});
            foreach (var property in properties)
            {
                // Any segment containing "Label" anywhere, in its name or its value, is dropped
                // before parsing.
                if (property.Contains("Label"))
                {
                    continue;
                }

                String[] nameValue = property.Split(new Char[]{':'});
                // Only segments with exactly one colon are used, such as "NumberOfCopies:3". An
                // empty segment after a trailing ';', or a value that itself contains ':', is
                // skipped and leaves the property unchanged.
                if (nameValue.Length != 2)
                {
                    continue;
                }
				if (nameValue[0] == "PrinterName")
				{ 
					PrinterName = nameValue[1];
                    continue;
				}

                var keyWords = nameValue[0];
                var objectValue = nameValue[1];
                // Unknown keys are ignored. A value that does not parse sets the listed default,
                // not the current value: "NumberOfCopies:abc" makes it 1 even if it was 3.
                switch (keyWords)
                {
                    case "Format":
                        {
                            // Numeric text written by ToString, such as "Format:0", parses here. A
                            // number not defined in PrintFormat falls back to Images1X1.
                            Format = ConvertHelper.ToEnum(objectValue, PrintFormat.Images1X1);
                            break;
                        }
                    case "PageOrientation":
                        {
                            Orientation = ConvertHelper.ToEnum(objectValue, System.Printing.PageOrientation.Unknown);
                            break;
                        }
                    case "NumberOfCopies":
                        {
                            // Any int is accepted here, including 0 or a negative count; no range
                            // check is made.
                            NumberOfCopies = ConvertHelper.ToInt32(objectValue, 1);
                            break;
                        }
                    case "NeedSaveData":
                        {
                            NeedSaveData = ConvertHelper.ToBoolean(objectValue, false);
                            break;
                        }
                    case "IsDrawBackground":
                        {
                            IsDrawBackground = ConvertHelper.ToBoolean(objectValue, false);
                            break;
                        }
                    case "IncludingPatientInfoOnSnapshot":
                        {
                            IncludingPatientInfoOnSnapshot = ConvertHelper.ToBoolean(objectValue, false);
                            break;
                        }
                    case "PageSize":
                        {
                            PageSize = objectValue;
                            break;
                        }
                    case "PageType":
                        {
                            PageType = objectValue;
                            break;
                        }
                    case "ProviderName":
                        {
                            ProviderName = objectValue;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Compares all ten properties, with strings compared by value and case-sensitively. other
        /// must not be null, which the Object overload checks before calling here.
        /// </summary>
        public bool Equals(PrintConfiguration other)
        {
            if (this.PrinterName != other.PrinterName)
            {
                return false;
            }
            if (this.NumberOfCopies != other.NumberOfCopies)
            {
                return false;
            }
            if (this.Format != other.Format)
            {
                return false;
            }
            if (this.IsDrawBackground != other.IsDrawBackground)
            {
                return false;
            }
            if (this.PageSize != other.PageSize)
            {
                return false;
            }
            if (this.Orientation != other.Orientation)
            {
                return false;
            }
            if (this.PageType != other.PageType)
            {
                return false;
            }
            if (this.NeedSaveData != other.NeedSaveData)
            {
                return false;
            }
            if (this.ProviderName != other.ProviderName)
            {
                return false;
            }
            if (this.IncludingPatientInfoOnSnapshot != other.IncludingPatientInfoOnSnapshot)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// XORs the hashes of the same ten properties that Equals compares, so equal instances hash
        /// alike. Only PrinterName is null-guarded, so PageSize, PageType and ProviderName must be
        /// non-null or this throws.
        /// </summary>
        public override int GetHashCode()
        {
            return (PrinterName ?? String.Empty).GetHashCode() ^ Format.GetHashCode() ^ NumberOfCopies.GetHashCode() 
                ^ IsDrawBackground.GetHashCode() ^ PageSize.GetHashCode() ^ Orientation.GetHashCode() 
                ^ PageType.GetHashCode() ^ NeedSaveData.GetHashCode() ^ ProviderName.GetHashCode()
                ^ IncludingPatientInfoOnSnapshot.GetHashCode();
        }

        /// <summary>
        /// The exact-type check means an instance of a subclass never equals a plain
        /// PrintConfiguration, even with identical values.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PrintConfiguration)obj);
        }
    }
}
