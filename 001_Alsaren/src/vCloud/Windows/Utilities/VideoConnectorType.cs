/*
 * Video connector kinds with explicit codes 0 to 14, none skipped; Default is 0, so an unset value
 * reads as Default.
 */
namespace vCloud.Windows.Utilities
{
    public enum VideoConnectorType
    {
        Default = 0,
        Tuner = 1,
        Composite = 2,
        SVideo = 3,
        RGB = 4,
        YRYBY = 5,
        SerialDigital = 6,
        ParallelDigital = 7,
        SCSI = 8,
        AUX = 9,
        IEEE1394 = 10,
        USB = 11,
        Decoder = 12,
        Encoder = 13,
        SCART = 14
    }
}
