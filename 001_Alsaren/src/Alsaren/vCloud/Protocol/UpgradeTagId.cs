/*
 * Internal tag ids for upgrade messages, explicit and contiguous from 190001 to 190018.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum UpgradeTagId
    {
        /// <summary>
        /// Each request is followed directly by its result, for example GetUpgradeVersion 190001
        /// and GetUpgradeVersionResult 190002, with field tags such as Version and FileMD5 in
        /// between.
        /// </summary>
        GetUpgradeVersion = 190001,
        GetUpgradeVersionResult = 190002,
        GetUpgradeFileData = 190003,
        GetUpgradeFileDataResult = 190004,
        UpgradePlatform = 190005,
        UpgradeType = 190006,
        UpgradeUrl = 190007,
        Version = 190008,
        FileData = 190009,
        FileMD5 = 190010,
        GetVersionDescription = 190011,
        GetVersionDescriptionResult = 190012,
        VersionDescription = 190013,
        ServerTime = 190014,
        CompareFileVersions = 190015,
        CompareFileVersionsResult = 190016,
        CompareRequestData = 190017,
        CompareResultData = 190018,
    }
}
