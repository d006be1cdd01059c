/*
 * Holds the string keys used to look up system setting parameters, and the text of every key is
 * identical to its field name. The fields are static readonly rather than const, so their values
 * are read at run time instead of being copied into other assemblies when those are compiled. Keys
 * are grouped by service, and most have a twin whose name adds a Test suffix.
 */
namespace Alsaren.Infrastructure.DataTypes
{
    public static class SysSettingParamKeys
    {
        /// <summary>
        /// Local group: title, address and port, each paired with a Test-suffixed key. Unlike the
        /// groups below, it has no enable key.
        /// </summary>
        public static readonly string DICOMLocalTitle = "DICOMLocalTitle";
        public static readonly string DICOMLocalAddress = "DICOMLocalAddress";
        public static readonly string DICOMLocalPort = "DICOMLocalPort";
        public static readonly string DICOMLocalTitleTest = "DICOMLocalTitleTest";
        public static readonly string DICOMLocalAddressTest = "DICOMLocalAddressTest";
        public static readonly string DICOMLocalPortTest = "DICOMLocalPortTest";

        /// <summary>
        /// Storage group: an enable flag plus SCPTitle, SCPAddress and SCPPort, and a Test variant
        /// of each of the four. The Worklist, Mpps and Print groups repeat this eight-key layout.
        /// </summary>
        public static readonly string DICOMEnableStorage = "DICOMEnableStorage";
        public static readonly string DICOMStorageSCPTitle = "DICOMStorageSCPTitle";
        public static readonly string DICOMStorageSCPAddress = "DICOMStorageSCPAddress";
        public static readonly string DICOMStorageSCPPort = "DICOMStorageSCPPort";
        public static readonly string DICOMEnableStorageTest = "DICOMEnableStorageTest";
        public static readonly string DICOMStorageSCPTitleTest = "DICOMStorageSCPTitleTest";
        public static readonly string DICOMStorageSCPAddressTest = "DICOMStorageSCPAddressTest";
        public static readonly string DICOMStorageSCPPortTest = "DICOMStorageSCPPortTest";

        public static readonly string DICOMEnableWorklist = "DICOMEnableWorklist";
        public static readonly string DICOMWorklistSCPTitle = "DICOMWorklistSCPTitle";
        public static readonly string DICOMWorklistSCPAddress = "DICOMWorklistSCPAddress";
        public static readonly string DICOMWorklistSCPPort = "DICOMWorklistSCPPort";
        public static readonly string DICOMEnableWorklistTest = "DICOMEnableWorklistTest";
        public static readonly string DICOMWorklistSCPTitleTest = "DICOMWorklistSCPTitleTest";
        public static readonly string DICOMWorklistSCPAddressTest = "DICOMWorklistSCPAddressTest";
        public static readonly string DICOMWorklistSCPPortTest = "DICOMWorklistSCPPortTest";
        /// <summary>
        /// Further Worklist keys that have no Test variant.
        /// </summary>
        public static readonly string WorklistForceDateFormat = "WorklistForceDateFormat";
        public static readonly string WorklistSpecifyUserStation = "WorklistSpecifyUserStation";
        public static readonly string WorklistAutoLoad = "WorklistAutoLoad";
        public static readonly string WorklistNameFormat = "WorklistNameFormat";
        public static readonly string WorklistPatientNameSBC = "WorklistPatientNameSBC";

        /// <summary>
        /// Stands outside the service groups and has no Test variant.
        /// </summary>
        public static readonly string AutoSuccessWhenEndOfSequence = "AutoSuccessWhenEndOfSequence";

        public static readonly string DICOMEnableMpps = "DICOMEnableMpps";
        public static readonly string DICOMMppsSCPTitle = "DICOMMppsSCPTitle";
        public static readonly string DICOMMppsSCPAddress = "DICOMMppsSCPAddress";
        public static readonly string DICOMMppsSCPPort = "DICOMMppsSCPPort";
        public static readonly string DICOMEnableMppsTest = "DICOMEnableMppsTest";
        public static readonly string DICOMMppsSCPTitleTest = "DICOMMppsSCPTitleTest";
        public static readonly string DICOMMppsSCPAddressTest = "DICOMMppsSCPAddressTest";
        public static readonly string DICOMMppsSCPPortTest = "DICOMMppsSCPPortTest";

        public static readonly string DICOMEnablePrint = "DICOMEnablePrint";
        public static readonly string DICOMPrintSCPTitle = "DICOMPrintSCPTitle";
        public static readonly string DICOMPrintSCPAddress = "DICOMPrintSCPAddress";
        public static readonly string DICOMPrintSCPPort = "DICOMPrintSCPPort";
        public static readonly string DICOMEnablePrintTest = "DICOMEnablePrintTest";
        public static readonly string DICOMPrintSCPTitleTest = "DICOMPrintSCPTitleTest";
        public static readonly string DICOMPrintSCPAddressTest = "DICOMPrintSCPAddressTest";
        public static readonly string DICOMPrintSCPPortTest = "DICOMPrintSCPPortTest";
        /// <summary>
        /// The only Print key without a Test variant.
        /// </summary>
        public static readonly string DICOMPrinterColorType = "DICOMPrinterColorType";
    }
}
