/*
 * Creates, once, the tags for storing and fetching files. InitializeTags builds one StorageTag per
 * property from a StorageTagId member and a TransferType. Request and success messages use
 * Dictionary, a file's bytes use Binary, tokens use String, and the multi-file forms use List tags
 * together with Integer Index and Count values.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per file storage field and message; the id comes from StorageTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class StorageTags
    {
        /// <summary>
        /// Becomes true only after every tag is assigned, so a throw partway through lets the next
        /// call start over.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag FileData { get; private set; }
        public static MessageTag FileToken { get; private set; }
        public static MessageTag StoreFile { get; private set; }
        public static MessageTag StoreFileSuccess { get; private set; }
        public static MessageTag GetFile { get; private set; }
        public static MessageTag GetFileSuccess { get; private set; }
        public static MessageTag FileTokens { get; private set; }
        public static MessageTag Index { get; private set; }
        public static MessageTag Count { get; private set; }
        public static MessageTag GetFiles { get; private set; }
        public static MessageTag GetFilesSuccess { get; private set; }
        public static MessageTag FileDatas { get; private set; }

        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                // FileData is the only Binary tag here. FileDatas below is its List form.
                FileData = new StorageTag(StorageTagId.FileData, TransferType.Binary);
                FileToken = new StorageTag(StorageTagId.FileToken, TransferType.String);
                StoreFile = new StorageTag(StorageTagId.StoreFile, TransferType.Dictionary);
                StoreFileSuccess = new StorageTag(StorageTagId.StoreFileSuccess, TransferType.Dictionary);
                GetFile = new StorageTag(StorageTagId.GetFile, TransferType.Dictionary);
                GetFileSuccess = new StorageTag(StorageTagId.GetFileSuccess, TransferType.Dictionary);
                // FileTokens is a List, and Index and Count are Integers that accompany it.
                FileTokens = new StorageTag(StorageTagId.FileTokens, TransferType.List);
                Index = new StorageTag(StorageTagId.Index, TransferType.Integer);
                Count = new StorageTag(StorageTagId.Count, TransferType.Integer);
                GetFiles = new StorageTag(StorageTagId.GetFiles, TransferType.Dictionary);
                GetFilesSuccess = new StorageTag(StorageTagId.GetFilesSuccess, TransferType.Dictionary);
                FileDatas = new StorageTag(StorageTagId.FileDatas, TransferType.List);

                // Setting the flag last means later calls keep the first set of objects.
                _initialized = true;
            }
        }
    }

    internal class StorageTag : MessageTag
    {
        /// <summary>
        /// Uses the member's int value as the id and its name from ToString as the name.
        /// </summary>
        public StorageTag(StorageTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
