/*
 * Status codes for reads and writes as unsigned integers; both enums give HASP_STATUS_OK the value
 * 0 and HASP_FEATURE_NOT_FOUND the value 31.
 */
namespace Alsaren.Services.SystemServices.Licensing
{
    internal enum ReadStatus:uint
    {
        HASP_STATUS_OK=0x00000000,
        HASP_FEATURE_NOT_FOUND=31,
        HASP_INV_HND=9,
        HASP_INV_FILEID=10,
        HASP_MEM_RANGE=1,
    }

    internal enum WriteStatus:uint
    {
        HASP_STATUS_OK = 0x00000000,
        HASP_FEATURE_NOT_FOUND = 31,
        HASP_HASP_NOT_FOUND = 7,
        HASP_OLD_DRIVER = 11,
        HASP_NO_DRIVER = 14,
        HASP_INV_VCODE = 22,
    }
}
