using System.IO;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// The 16-byte MD5 hash used for buffer hash codes and package checks.
    /// </summary>
    public static class MD5
    {
        public static byte[] GetHash(byte[] data)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }

        public static byte[] GetHash(Stream stream)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(stream);
            }
        }
    }
}
