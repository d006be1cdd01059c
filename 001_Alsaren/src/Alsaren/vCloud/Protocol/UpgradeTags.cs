/*
 * Creates the upgrade message tags once and shares them through static properties. InitializeTags
 * builds an UpgradeTag for each property from an UpgradeTagId member and a TransferType, then sets
 * a flag so later calls keep the first instances. UpgradeTag turns the enum member into
 * MessageTag's integer id and name. The request and result tags for versions, file data,
 * descriptions and file comparisons use Dictionary, and the single fields use scalar types.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per upgrade field and message; the id comes from UpgradeTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class UpgradeTags
    {
        /// <summary>
        /// Becomes true only after the last assignment in InitializeTags. If a constructor throws
        /// earlier, it stays false, so the next call rebuilds the full set.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag GetUpgradeVersion { get; private set; }
        public static MessageTag GetUpgradeVersionResult { get; private set; }
        public static MessageTag GetUpgradeFileData { get; private set; }
        public static MessageTag GetUpgradeFileDataResult { get; private set; }
        public static MessageTag UpgradePlatform { get; private set; }
        public static MessageTag UpgradeType { get; private set; }
        public static MessageTag UpgradeUrl { get; private set; }
        public static MessageTag Version { get; private set; }
        public static MessageTag FileData { get; private set; }
        public static MessageTag FileMD5 { get; private set; }
        public static MessageTag GetVersionDescription { get; private set; }
        public static MessageTag GetVersionDescriptionResult { get; private set; }
        public static MessageTag VersionDescription { get; private set; }
        public static MessageTag ServerTime { get; private set; }
        public static MessageTag CompareFileVersions { get; private set; }
        public static MessageTag CompareFileVersionsResult { get; private set; }
        public static MessageTag CompareRequestData { get; private set; }
        public static MessageTag CompareResultData { get; private set; }

        /// <summary>
        /// Runs the assignments only on the first call. Later calls return at once and leave the
        /// tags fetched earlier unchanged.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                GetUpgradeVersion = new UpgradeTag(UpgradeTagId.GetUpgradeVersion, TransferType.Dictionary);
                GetUpgradeVersionResult = new UpgradeTag(UpgradeTagId.GetUpgradeVersionResult, TransferType.Dictionary);
                GetUpgradeFileData = new UpgradeTag(UpgradeTagId.GetUpgradeFileData, TransferType.Dictionary);
                GetUpgradeFileDataResult = new UpgradeTag(UpgradeTagId.GetUpgradeFileDataResult, TransferType.Dictionary);
                // UpgradePlatform and UpgradeType are sent as Integer values, while UpgradeUrl and
                // Version are sent as String.
                UpgradePlatform = new UpgradeTag(UpgradeTagId.UpgradePlatform, TransferType.Integer);
                UpgradeType = new UpgradeTag(UpgradeTagId.UpgradeType, TransferType.Integer);
                UpgradeUrl = new UpgradeTag(UpgradeTagId.UpgradeUrl, TransferType.String);
                Version = new UpgradeTag(UpgradeTagId.Version, TransferType.String);
                // FileData and FileMD5 both use Binary, so the MD5 value travels as bytes, not as
                // text.
                FileData = new UpgradeTag(UpgradeTagId.FileData, TransferType.Binary);
                FileMD5 = new UpgradeTag(UpgradeTagId.FileMD5, TransferType.Binary);
                GetVersionDescription = new UpgradeTag(UpgradeTagId.GetVersionDescription, TransferType.Dictionary);
                GetVersionDescriptionResult = new UpgradeTag(UpgradeTagId.GetVersionDescriptionResult, TransferType.Dictionary);
                VersionDescription = new UpgradeTag(UpgradeTagId.VersionDescription, TransferType.String);
                // ServerTime is the only DateTime tag here. CompareRequestData and
                // CompareResultData below are plain Strings, while CompareFileVersions and its
                // result are Dictionaries.
                ServerTime = new UpgradeTag(UpgradeTagId.ServerTime, TransferType.DateTime);
                CompareFileVersions = new UpgradeTag(UpgradeTagId.CompareFileVersions, TransferType.Dictionary);
                CompareFileVersionsResult = new UpgradeTag(UpgradeTagId.CompareFileVersionsResult, TransferType.Dictionary);
                CompareRequestData = new UpgradeTag(UpgradeTagId.CompareRequestData, TransferType.String);
                CompareResultData = new UpgradeTag(UpgradeTagId.CompareResultData, TransferType.String);

                _initialized = true;
            }
        }
    }

    internal class UpgradeTag : MessageTag
    {
        /// <summary>
        /// Builds the tag the same way as TrainingTag, but keyed by UpgradeTagId. The underlying
        /// integer becomes the id and the member name becomes the tag name, so renaming a member
        /// renames the tag.
        /// </summary>
        public UpgradeTag(UpgradeTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
