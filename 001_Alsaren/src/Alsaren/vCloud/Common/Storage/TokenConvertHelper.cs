namespace Alsaren.vCloud.Common.Storage
{
    /// <summary>
    /// Reads the parts of a storage file token ("url/id").
    /// </summary>
    public static class TokenConvertHelper
    {
        /// <summary>
        /// The id after the token's slash, the key a file is kept under locally: "host:9000/abc"
        /// gives "abc". A token of another form gives an empty string.
        /// </summary>
        public static string GetFileTokenValue(string fileToken)
        {
            var urlAndId = (fileToken ?? string.Empty).Split('/');
            return urlAndId.Length == 2 ? urlAndId[1] : string.Empty;
        }
    }
}
