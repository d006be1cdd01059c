using System;
using System.IO;
using System.Text;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    /// <summary>
    /// A help class handle the file.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Buffer of 64 bytes, in bytes. Combined with WriteThrough, each write goes straight to
        /// disk.
        /// </summary>
        private const int BufferSize = 64;

        public static void CopyFile(string source, string dest)
        {
            using (var sourceStream = new FileStream(source, FileMode.Open, FileAccess.Read))
            using (var destStream = new FileStream(dest, FileMode.Create, FileAccess.ReadWrite,
                FileShare.ReadWrite, BufferSize, FileOptions.WriteThrough))
            {
                sourceStream.CopyTo(destStream);
            }
        }

        /// <summary>
        /// Delete a file with a specified path.
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                // The attributes are reset first because a read-only file makes File.Delete throw.
                // Failures are only logged.
                if (File.Exists(filePath))
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Exception when delete file {0},detail:{1}", filePath, e));
            }
        }

        /// <summary>
        /// Save data to a file with specified file path.
        /// </summary>
        public static void SaveFile(string filePath, byte[] data)
        {
            // FileMode.Create truncates any existing file, so the file holds only the new data.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Save model to json file.
        /// </summary>
        public static void SaveToJsonFile<T>(T model, string filePath)
        {
            var jsonString = JsonHelper.SerializerToJsonString(model, true);
            var bytes = new UTF8Encoding().GetBytes(jsonString);
            SaveFile(filePath, bytes);
        }

        /// <summary>
        /// Get file size
        /// </summary>
        public static long GetFileSize(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            // Integer division gives whole megabytes rounded down; for example, 4.9 MB reports 4.
            return fileInfo.Length / (1024 * 1024);
        }

        /// <summary>
        /// Is file over max file size.
        /// </summary>
        /// <returns><c>true</c>, if max file size was exceededed, <c>false</c> otherwise.</returns>
        /// <param name="filePath">File path.</param>
        /// <param name="maxFileSize">Max file size in M.</param>
        public static bool HasExceededMaxFileSize(string filePath, int maxFileSize = 4)
        {
            // Because sizes round down, a file must reach at least maxFileSize + 1 whole MB to
            // count as over the limit.
            return GetFileSize(filePath) > maxFileSize;
        }

        /// <summary>
        /// Is file under min file size (in M, sizes rounded down as above).
        /// </summary>
        public static bool HasExceededMinFileSize(string filePath, int minFileSize)
        {
            return GetFileSize(filePath) < minFileSize;
        }
    }
}
