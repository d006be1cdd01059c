/*
 * Builds a manifest of every file under a directory tree, keyed by its path relative to the root.
 * Each entry holds the file's size, write time, file version and MD5 hash, and the class can also
 * compare two such manifests. StartReader and StartReaderJson both reset the shared dictionary and
 * root, then walk the tree recursively. StartReader returns a JSON-cloned copy, while
 * StartReaderJson returns JSON text that it also writes to disk. DiffReader and DiffReaderJson
 * merge two manifests into one whose entries are marked with operation types. Because every scan
 * reuses the same dictionary, one instance must not run two scans at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Alsaren.IUS.Common.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace vCloud.Windows.Utilities {
    public class UpgradeFilePathReader {
        /// <summary>
        /// Shared by all scans and cleared at the start of each one, so it only reflects the latest
        /// scan.
        /// </summary>
        private Dictionary<string, UpgradeFileInfo> _fileVersionDic = new Dictionary<string, UpgradeFileInfo>();
        private string _rootPath;

        /// <summary>
        /// Files in a folder are recorded before its subfolders are visited. A file that fails to
        /// read, hash or add is logged and skipped, but a failure listing the folder itself is not
        /// caught here.
        /// </summary>
        private void ReaderFiles(string path) {
            foreach (var filePath in Directory.GetFiles(path)) {
                try {
                    var fileInfo = new FileInfo(filePath);
                    var versionInfo = FileVersionInfo.GetVersionInfo(filePath);

                    var lastWriteTimeUtc = fileInfo.LastWriteTimeUtc;
                    var length = fileInfo.Length;
                    // Combines the UTC write time and the byte length; for example, a 4096-byte
                    // file yields a 14-digit timestamp followed by ".4096".
                    var fileVersion = $"{lastWriteTimeUtc.ToString("yyyyMMddHHmmss")}.{length}";
                    var productVersion = versionInfo.FileVersion;
                    // With a root of C:\app or C:\app\, the file C:\app\bin\a.dll becomes
                    // RootPath\bin\a.dll, so manifests taken from different roots share keys.
                    var newFilePath = filePath.Replace(_rootPath.TrimEnd('\\') + "\\", @"RootPath\");
                    _fileVersionDic.Add(newFilePath, new UpgradeFileInfo() {
                        FileVersion = fileVersion, ProductVersion = productVersion, Md5Code = GetMd5(filePath),
                        LastWriteTime = lastWriteTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"), Size = length
                    });
                } catch (Exception ex) {
                    Logger.WriteLineInfo($"ReaderFile Error {ex}");
                }
            }

            var dirs = Directory.GetDirectories(path);
            if (dirs != null && dirs.Length > 0) {
                foreach (var dir in dirs) {
                    ReaderFiles(dir);
                }
            }
        }

        /// <summary>
        /// Reads the whole file into memory and returns the 16-byte hash as 32 uppercase hex digits
        /// without dashes.
        /// </summary>
        private string GetMd5(string FilePath) {
            var data = File.ReadAllBytes(FilePath);
            var md5 = MD5.Create().ComputeHash(data);
            string data_md5 = BitConverter.ToString(md5).Replace("-", "");
            return data_md5;
        }

        /// <summary>
        /// Makes a deep copy by JSON round trip, so the returned dictionary shares no entries with
        /// _fileVersionDic, which the next scan clears.
        /// </summary>
        private object Clone(object obj) {
            var json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject(json, obj.GetType());
        }

        private void CreateZipFile(Stream memoryStream, string zipFileName) {
            using (var zipFile = new FileStream(zipFileName, FileMode.Create)) {
                int length = 0;
                do {
                    var buffer = new byte[1024 * 8];
                    length = memoryStream.Read(buffer, 0, buffer.Length);
                    zipFile.Write(buffer, 0, length);
                } while (length > 0);

                memoryStream.Seek(0, SeekOrigin.Begin);
            }
        }

        public Dictionary<string, UpgradeFileInfo> StartReader(string path) {
            _fileVersionDic.Clear();
            _rootPath = path;
            ReaderFiles(path);
            return Clone(_fileVersionDic) as Dictionary<string, UpgradeFileInfo>;
        }

        /// <summary>
        /// Writes the manifest as UTF-8 JSON to outPath, replacing any existing file, and returns
        /// the same text.
        /// </summary>
        public string StartReaderJson(string path, string outPath) {
            _fileVersionDic.Clear();
            _rootPath = path;
            ReaderFiles(path);
            var json = JsonConvert.SerializeObject(_fileVersionDic);

            using (FileStream fileStream = new FileStream(outPath, FileMode.Create)) {
                using (StreamWriter wirter = new StreamWriter(fileStream, Encoding.UTF8)) {
                    wirter.Write(json);
                    wirter.Flush();
                }
            }

            return json;
        }

        //以原始路径为基准，diff差异路径内容
        public Dictionary<string, UpgradeFileInfo> DiffReader(string path, string diffPath) {
            // The first result survives the second StartReader call because it is a clone. A key
            // found in both trees gets Type Add and is dropped if the MD5 codes match. A key only
            // under diffPath is added with Type Remove, and a key only under path keeps its
            // default Type. For example, a.dll changed, b.dll identical and c.dll only in diff
            // leave a.dll as Add and c.dll as Remove.
            var fileInfos = StartReader(path);
            foreach (var diffFileInfo in StartReader(diffPath)) {
                if (fileInfos.Keys.Contains(diffFileInfo.Key)) {
                    var fileInfo = fileInfos[diffFileInfo.Key];
                    fileInfo.Type = UpgradeOperateType.Add;
                    if (fileInfo.Md5Code == diffFileInfo.Value.Md5Code)
                        fileInfos.Remove(diffFileInfo.Key);
                    continue;
                }

                diffFileInfo.Value.Type = UpgradeOperateType.Remove;
                fileInfos.Add(diffFileInfo.Key, diffFileInfo.Value);
            }

            return fileInfos;
        }

        //以原始路径为基准，diff差异路径内容
        public Dictionary<string, UpgradeFileInfo> DiffReaderJson(string json, string diffJson) {
            // Applies the same merge rule as DiffReader to two manifests in the JSON shape that
            // StartReaderJson writes; keys are compared case-sensitively.
            var fileInfos = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(json);
            var diffFileInfos = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(diffJson);
            foreach (var diffFileInfo in diffFileInfos) {
                if (fileInfos.Keys.Contains(diffFileInfo.Key)) {
                    var fileInfo = fileInfos[diffFileInfo.Key];
                    fileInfo.Type = UpgradeOperateType.Add;
                    if (fileInfo.Md5Code == diffFileInfo.Value.Md5Code)
                        fileInfos.Remove(diffFileInfo.Key);
                    continue;
                }

                diffFileInfo.Value.Type = UpgradeOperateType.Remove;
                fileInfos.Add(diffFileInfo.Key, diffFileInfo.Value);
            }

            return fileInfos;
        }

        private void DeZip(string filePath, string outPath) {
            using (Process tar = new Process()) {
                tar.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"\7z\7za.exe";
                tar.StartInfo.Arguments = @"x """ + filePath?.Replace("\"", string.Empty) + @""" -o""" + outPath?.Replace("\"", string.Empty) + @""" -y"; // ""是为了防止中间有空太导致把一个参数分开
                tar.StartInfo.UseShellExecute = false;
                tar.StartInfo.RedirectStandardOutput = false;
                tar.StartInfo.RedirectStandardInput = false;
                tar.StartInfo.CreateNoWindow = true;
                tar.StartInfo.Verb = "runas";
                tar.Start();
                tar.WaitForExit(10000);
            }
        }
    }

    /// <summary>
    /// One manifest entry; Type is set only by the diff methods.
    /// </summary>
    [Serializable]
    public class UpgradeFileInfo {
        public string LastWriteTime { get; set; }

        public long Size { get; set; }

        public string FileVersion { get; set; }

        public string ProductVersion { get; set; }

        public string Md5Code { get; set; }

        public UpgradeOperateType Type { get; set; }
    }
}
