namespace Alsaren.vCloud.Common.Storage.ObjectStorageInfo
{
    /// <summary>
    /// One file to fetch from object storage: where it goes, its object name, its address and the
    /// signed authorization of the request.
    /// </summary>
    public class ObjectFileInfo
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string RequestUrl { get; set; }

        public string Authorization { get; set; }
    }
}
