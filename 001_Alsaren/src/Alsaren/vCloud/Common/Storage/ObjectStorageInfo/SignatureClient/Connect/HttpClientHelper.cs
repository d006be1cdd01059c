namespace Alsaren.vCloud.Common.Storage.ObjectStorageInfo.SignatureClient.Connect
{
    /// <summary>
    /// How the object storage client makes its HTTP requests.
    /// </summary>
    public static class HttpClientHelper
    {
        /// <summary>
        /// True while downloads carry each file's signed authorization (the object storage's
        /// final agreement); false for plain downloads.
        /// </summary>
        public static bool IsFinalAgreement { get; set; }
    }
}
