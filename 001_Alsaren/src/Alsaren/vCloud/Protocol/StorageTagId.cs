/*
 * Numbers file storage members from 170001 to 170013 consecutively. FileToken here is 170002, a
 * number no other enum's FileToken uses.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum StorageTagId
    {
        FileData = 170001,
        FileToken = 170002,
        StoreFile = 170003,
        StoreFileSuccess = 170004,
        GetFile = 170005,
        GetFileSuccess = 170006,
        FileTokens = 170007,
        FileType = 170008,
        Index = 170009,
        Count = 170010,
        GetFiles = 170011,
        GetFilesSuccess = 170012,
        FileDatas = 170013
    }
}
