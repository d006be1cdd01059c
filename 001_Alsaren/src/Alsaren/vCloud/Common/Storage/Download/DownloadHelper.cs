using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Storage.ObjectStorageInfo;
using Alsaren.vCloud.Common.Storage.ObjectStorageInfo.SignatureClient.Connect;

namespace Alsaren.vCloud.Common.Storage.Download
{
    /// <summary>
    /// Downloads files over HTTP into local files.
    /// </summary>
    public static class DownloadHelper
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Downloads url into filePath. An existing file is replaced only when overwrite is set.
        /// Returns false when the download failed (the failure is logged).
        /// </summary>
        public static bool GetFile(string url, string filePath, Action<double> progress = null, string authorization = null, bool overwrite = false)
        {
            if (File.Exists(filePath) && !overwrite)
            {
                return true;
            }
            try
            {
                var folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (HttpClientHelper.IsFinalAgreement && !string.IsNullOrEmpty(authorization))
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", authorization);
                    }
                    using (var response = HttpClient.SendAsync(request).Result)
                    {
                        response.EnsureSuccessStatusCode();
                        var data = response.Content.ReadAsByteArrayAsync().Result;
                        File.WriteAllBytes(filePath, data);
                    }
                }
                progress?.Invoke(100);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Download {url} to {filePath} error:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Downloads every file to its FilePath (under folder), reporting the share done in percent.
        /// Returns true only when every file arrived.
        /// </summary>
        public static bool DownloadFiles(string folder, List<ObjectFileInfo> files, Action<double> progress = null)
        {
            Directory.CreateDirectory(folder);
            var done = 0;
            foreach (var file in files)
            {
                var filePath = string.IsNullOrEmpty(file.FilePath) ? Path.Combine(folder, file.FileName) : file.FilePath;
                if (!GetFile(file.RequestUrl, filePath, null, file.Authorization, true))
                {
                    return false;
                }
                done++;
                progress?.Invoke(done * 100.0 / files.Count);
            }
            return true;
        }
    }
}
