/*
 * Holds DICOM print settings on top of the generic print configuration, translating between the
 * PrintOrienation and PrintSize enums and the base class's PageOrientation value and PageSize
 * string. The Orienation and Size properties read and write the base fields through paired mapping
 * methods, so the base fields hold the actual state. ToString and FromString form a text round
 * trip of eight fields, with enums written as integers, and the builder creates instances through
 * FromString. Equals and GetHashCode cover those same eight fields, and Clone copies them into a
 * new instance.
 */
using System.Printing;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.Dicom.Print
{
    ///<summary>
    ///PrintConfiguration
    ///</summary>
    public class DicomPrintConfiguration : PrintConfiguration
    {
        // Filter information of device type.
        public const string ProviderID = "DICOM";

        /// <summary>
        /// Gets or sets the orienation.
        /// </summary>
        /// <value>The orienation.</value>
        public PrintOrienation Orienation
        {
            // Reads the base Orientation: Landscape reads as Horizontal, and every other
            // orientation reads as Vertical.
            get { return GetOrienationDescription(Orientation); }
            // Writing maps Horizontal to Landscape and any other value to Portrait, so no value of
            // this property stores another PageOrientation.
            set { Orientation = GetOrienationDescription(value); }
        }
        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public PrintSize Size
        {
            // PageSize is parsed back to the enum; a string outside the twelve known names reads
            // as Size8Inx10In.
            get { return GetPrintSize(PageSize); }
            // Writing stores the matching name, e.g. Size85Inx11In is stored as "8.5INX11IN"; an
            // enum value without a case is stored as "8INX10IN".
            set { PageSize = GetSizeDescription(value); }
        }

        /// <summary>
        /// Printer configration.
        /// </summary>
        /// <param name="printerName">The printer name.</param>
        public DicomPrintConfiguration(string printerName)
            : base(printerName)
        {
            // Defaults go through the mapped setters, so the base fields start as Landscape and
            // "8INX10IN"; FromString or later assignments may overwrite them.
            Orienation = PrintOrienation.Horizontal;
            Size = PrintSize.Size8Inx10In;
            // ProviderName carries the same "DICOM" tag that the printer and provider classes set.
            ProviderName = ProviderID;
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        private PrintSize GetPrintSize(string size)
        {
            // Matching is exact and case-sensitive, so "a4" or " A4" fall to the default.
            switch (size)
            {
                case "8INX10IN":
                    return PrintSize.Size8Inx10In;
                case "8.5INX11IN":
                    return PrintSize.Size85Inx11In;
                case "10INX12IN":
                    return PrintSize.Size10Inx12In;
                case "10INX14IN":
                    return PrintSize.Size10Inx14In;
                case "11INX14IN":
                    return PrintSize.Size11Inx14In;
                case "11INX17IN":
                    return PrintSize.Size11Inx17In;
                case "14INX14IN":
                    return PrintSize.Size14Inx14In;
                case "14INX17IN":
                    return PrintSize.Size14Inx17In;
                case "24CMX24CM":
                    return PrintSize.Size24Cmx24Cm;
                case "24CMX30CM":
                    return PrintSize.Size24Cmx30Cm;
                case "A4":
                    return PrintSize.SizeA4;
                case "A3":
                    return PrintSize.SizeA3;
                default:
                    return PrintSize.Size8Inx10In;
            }
        }
        /// <summary>
        /// Gets the print size.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        private string GetSizeDescription(PrintSize size)
        {
            // Inverse of GetPrintSize for the twelve sizes; the two tables must be edited together
            // or a size would not survive a write and read of Size.
            switch (size)
            {
                case PrintSize.Size8Inx10In:
                    return "8INX10IN";
                case PrintSize.Size85Inx11In:
                    return "8.5INX11IN";
                case PrintSize.Size10Inx12In:
                    return "10INX12IN";
                case PrintSize.Size10Inx14In:
                    return "10INX14IN";
                case PrintSize.Size11Inx14In:
                    return "11INX14IN";
                case PrintSize.Size11Inx17In:
                    return "11INX17IN";
                case PrintSize.Size14Inx14In:
                    return "14INX14IN";
                case PrintSize.Size14Inx17In:
                    return "14INX17IN";
                case PrintSize.Size24Cmx24Cm:
                    return "24CMX24CM";
                case PrintSize.Size24Cmx30Cm:
                    return "24CMX30CM";
                case PrintSize.SizeA4:
                    return "A4";
                case PrintSize.SizeA3:
                    return "A3";
                default:
                    return "8INX10IN";
            }
        }
        /// <summary>
        /// Gets the orienation description.
        /// </summary>
        /// <param name="orienation">The orienation.</param>
        /// <returns></returns>
        private PageOrientation GetOrienationDescription(PrintOrienation orienation)
        {
            // Both mapping methods share one name and the compiler picks the overload by argument
            // type, which is how the Orienation getter and setter reach opposite directions.
            if (orienation == PrintOrienation.Horizontal)
            {
                return PageOrientation.Landscape;
            }
            return PageOrientation.Portrait;
        }

        /// <summary>
        /// Gets the orienation description.
        /// </summary>
        /// <param name="orienation">The orienation.</param>
        /// <returns></returns>
        private PrintOrienation GetOrienationDescription(PageOrientation orienation)
        {
            if (orienation == PageOrientation.Landscape)
            {
                return PrintOrienation.Horizontal;
            }
            return PrintOrienation.Vertical;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DicomPrintConfiguration"/> class.
        /// </summary>
        public DicomPrintConfiguration()
            : this(string.Empty)
        {
        }

        public override PrintConfiguration Clone()
        {
            // The constructor applies its defaults and provider name first, then the initializer
            // overwrites the eight settings; Orientation and PageSize pass through the mapped
            // properties, so they come out normalized, e.g. an unknown PageSize becomes
            // "8INX10IN".
            var configuration = new DicomPrintConfiguration(PrinterName)
                                {
                                    PrinterName = PrinterName,
                                    Format = Format,
                                    NumberOfCopies = NumberOfCopies,
                                    Orienation = Orienation,
                                    Size = Size,
                                    IsDrawBackground = IsDrawBackground,
                                    IncludingPatientInfoOnSnapshot = IncludingPatientInfoOnSnapshot,
                                    NeedSaveData = NeedSaveData,

                                };
            return configuration;
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public override void SetProperty(string name, object value)
        {
            // Base handling runs first; the two names below are then applied through the mapping
            // setters, and value is cast directly to the enum, which throws InvalidCastException
            // for an incompatible boxed type.
            base.SetProperty(name, value);

            if (name == "Orienation")
            {
                Orienation = (PrintOrienation)value;
            }

            if (name == "Size")
            {
                Size = (PrintSize)value;
            }
        }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Writes semicolon-separated key:value pairs that FromString reads back, enums as
            // integers and flags as True or False, e.g. a printer named P with 2 copies gives
            // "PrinterName:P;Format:" then the format number, then ";NumberOfCopies:2" and so on.
            return string.Format(
                "PrinterName:{0};Format:{1};NumberOfCopies:{2};Orienation:{3};Size:{4};IsDrawBackground:{5};IncludingPatientInfoOnSnapshot:{6};NeedSaveData:{7}",
                PrinterName, (int)Format, NumberOfCopies, (int)Orienation, (int)Size,
                IsDrawBackground, IncludingPatientInfoOnSnapshot, NeedSaveData);
        }
        /// <summary>
        /// Froms the string.
        /// </summary>
        /// <param name="value">The value.</param>
        public override void FromString(string value)
        {
            // Keys not handled below are ignored, and a key absent from the text leaves the
            // current value in place.
            string[] parameters = value.Split(';');
            foreach (string parameter in parameters)
            {
                // Any segment containing the text Label, in key or value, is skipped before
                // parsing.
                if (parameter.Contains("Label")) continue;
                string[] pair = parameter.Split(':');
                // Empty segments, such as one after a trailing ';', give one part and are ignored;
                // a value that itself holds ':' gives more than two parts and is skipped too.
                if (pair.Length == 2)
                {
                    if (pair[0] == "PrinterName")
                    {
                        PrinterName = pair[1];
                    }

                    if (pair[0] == "Format")
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text, and the cast
                        // does not check that the integer names a defined member.
                        Format = (PrintFormat)System.Convert.ToInt32(pair[1]);
                    }
                    if (pair[0] == "NumberOfCopies")
                    {
                        NumberOfCopies = System.Convert.ToInt32(pair[1]);
                    }
                    if (pair[0] == "Orienation")
                    {
                        // An integer other than Horizontal's value is stored as Portrait and so
                        // reads back as Vertical.
                        Orienation = (PrintOrienation)System.Convert.ToInt32(pair[1]);
                    }
                    if (pair[0] == "Size")
                    {
                        // An integer with no case in GetSizeDescription is stored as "8INX10IN".
                        Size = (PrintSize)System.Convert.ToInt32(pair[1]);
                    }
                    if (pair[0] == "IsDrawBackground")
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any case, as ToString
                        // writes them, and throws FormatException on other text.
                        IsDrawBackground = System.Convert.ToBoolean(pair[1]);
                    }
                    if (pair[0] == "NeedSaveData")
                    {
                        // Unlike the other flags, this one goes through ConvertHelper.ToBoolean
                        // with false as its second argument.
                        NeedSaveData = ConvertHelper.ToBoolean(pair[1], false);
                    }
                    if (pair[0] == "IncludingPatientInfoOnSnapshot")
                    {
                        IncludingPatientInfoOnSnapshot = System.Convert.ToBoolean(pair[1]);
                    }
                }

            }
        }
        #region Override from Object
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(DicomPrintConfiguration other)
        {
            // Compares the eight serialized fields; Size and Orienation compare mapped enum
            // values, so two PageSize strings that both map to the default compare equal.
            return PrinterName == other.PrinterName && NumberOfCopies == other.NumberOfCopies &&
                   Format == other.Format &&
                   IsDrawBackground == other.IsDrawBackground && Size == other.Size &&
                   Orienation.Equals(other.Orienation) && NeedSaveData == other.NeedSaveData &&
                   IncludingPatientInfoOnSnapshot == other.IncludingPatientInfoOnSnapshot;
        }
        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // XORs the hash codes of the same eight fields Equals compares, so equal instances
            // hash alike.
            return PrinterName.GetHashCode() ^ Format.GetHashCode() ^ NumberOfCopies.GetHashCode() ^
                   IsDrawBackground.GetHashCode() ^ Size.GetHashCode() ^ Orienation.GetHashCode()
                   ^ NeedSaveData.GetHashCode() ^ IncludingPatientInfoOnSnapshot.GetHashCode();
        }
        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so a subclass instance never equals a
            // DicomPrintConfiguration through this overload.
            if (obj.GetType() != GetType()) return false;
            return Equals((DicomPrintConfiguration)obj);
        }
        #endregion
    }
}
