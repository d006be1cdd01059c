/*
 * Thin wrappers around StorageHelper that upload a file or a byte array, or download bytes by file
 * token, over the connection described by a TcpCreator.
 */
using System.IO;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Storage;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    internal class StorageFileHelper
    {
        public static string Upload(string filePath, TcpCreator tcpCreator)
        {
            // The whole file is copied into memory before uploading. FileMode.Open throws if the
            // path does not exist.
            using (FileStream fs = File.Open(filePath, FileMode.Open))
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    fs.CopyTo(stream);

                    return Upload(stream.ToArray(), tcpCreator);
                }
            }
        }
        public static string Upload(byte[] imageData,TcpCreator tcpCreator)
        {
            // Null data skips the upload and returns an empty string.
            return imageData == null ? string.Empty : StorageHelper.UploadFile(tcpCreator, imageData);
        }
        public static byte[] DownloadFile(string fileToken, TcpCreator tcpCreator)
        {
            // A null or empty token returns an empty array without calling storage.
            return string.IsNullOrEmpty(fileToken) ? new byte[0] : StorageHelper.GetFile(tcpCreator, fileToken);
        }

    }
}
