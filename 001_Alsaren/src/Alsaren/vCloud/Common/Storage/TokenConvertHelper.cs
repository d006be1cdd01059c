namespace Alsaren.vCloud.Common.Storage
{
    /// <summary>
    /// Written for the build (declared nowhere; BitmapSourceHelper names it): reads the parts of a
    /// stored file's token "server/fileToken", as the course managers split it.
    /// </summary>
    public static class TokenConvertHelper
    {
        /// <summary>
        /// The file token after the server part; empty when the token has no such part.
        /// </summary>
        public static string GetFileTokenValue(string token)
        {
            var parts = token?.Split('/');
            return parts != null && parts.Length == 2 ? parts[1] : string.Empty;
        }
    }
}
