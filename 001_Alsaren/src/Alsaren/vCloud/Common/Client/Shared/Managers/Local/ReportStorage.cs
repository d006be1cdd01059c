/*
 * Keeps report-related models as files under an "ExamRecords" folder inside the account folder,
 * with a separate layout for each type. Remote images are saved as a PNG per terminal record,
 * upload queue entries as JSON named by record id, local reports as JSON per record named by
 * creation time, and report titles as a single JSON file. Get, GetAll, GetMany and the Delete
 * overloads rebuild the same paths, and return null or do nothing for types they do not handle.
 * GetMany and Delete by expression never evaluate the expression; they take the record id from the
 * right-hand operand of a binary comparison and list that record's report folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    class ReportStorage : StorageBase
    {
        #region private

        /// <summary>
        /// Root for every path in this class; set in OnInitialize, so calls made before
        /// initialization combine paths against null.
        /// </summary>
        private string _storageFolder;

        /// <summary>
        /// Get, GetMany and Delete by expression spell "Reports" as a literal rather than using
        /// this field, so both must change together.
        /// </summary>
        public static string ReportFolder = "Reports";

        public static string RemoteCahcheFolder = "Cache";

        static string JsonExtension = ".json";

        const string ReportUploadQueueFolderName = "ReportUploadQueue";

        const string ReportTitleFolderName = "ReportTitle";

        const string ImageExtension = ".png";

        #endregion

        #region overwrite base method

        protected override void OnInitialize()
        {
            _storageFolder = Path.Combine(PlatformManager.AccountIdFolder, "ExamRecords");
            CreateFolderIfNotExist(_storageFolder);
        }

        public override void Store<T>(T model)
        {
            string storageFolder = string.Empty;
            string fileName = string.Empty;
            // Path is ExamRecords/{TerminalRecordId}/Reports/RemoteImages/{TerminalDataId}.png. An
            // existing file is never overwritten, and the early return keeps images out of the
            // JSON path below.
            if (model is RemoteImage)
            {
                var image = model as RemoteImage;
                storageFolder = Path.Combine(_storageFolder, image.TerminalRecordId, ReportFolder, "RemoteImages");
                if (!Directory.Exists(storageFolder))
                {
                    Directory.CreateDirectory(storageFolder);
                }
                fileName = $"{image.TerminalDataId}{ImageExtension}";
                var pngPath = Path.Combine(storageFolder, fileName);
                if (!File.Exists(pngPath))
                {
                    FileHelper.SaveFile(pngPath, image.ImageBytes);
                }
                return;
            }
            if (model is UploadInfo)
            {
                var data = model as UploadInfo;
                storageFolder = Path.Combine(_storageFolder, ReportUploadQueueFolderName);
                // Named by record id, so a second upload entry for the same record targets the
                // same file.
                fileName = data.ReportInfo.RecordId;
            }
            if (model is ReportInfo)
            {
                var data = model as ReportInfo;
                storageFolder = Path.Combine(_storageFolder, data.RecordId, ReportFolder, "LocalReports");
                // Format yyyyMMddHHmmss, so two reports of one record created within the same
                // second map to the same file name.
                fileName = data.CreateTime.ToString("yyyyMMddHHmmss");
            }
            if (model is ReportTitleInfo)
            {
                storageFolder = Path.Combine(_storageFolder, ReportTitleFolderName);
                // A fixed name, so only one title profile is kept.
                fileName = "ReportTilteProfiles";
            }
            // Models of any other type leave the folder empty and nothing is written.
            if (string.IsNullOrWhiteSpace(storageFolder))
            {
                return;
            }
            if (!Directory.Exists(storageFolder))
            {
                Directory.CreateDirectory(storageFolder);
            }
            var jsonPath = Path.Combine(storageFolder, fileName + JsonExtension);
            FileHelper.SaveToJsonFile(model, jsonPath);
        }

        /// <summary>
        /// The key is a record id for ReportInfo, a file name for UploadInfo, ignored for
        /// ReportTitleInfo, and "recordId|dataId" for RemoteImage.
        /// </summary>
        public override T Get<T>(string key)
        {
            if (typeof(T) == typeof(ReportInfo))
            {
                var path = Path.Combine(key, "Reports", "LocalReports");
                var fileInfos = GetFilesByPath(Path.Combine(_storageFolder, path));
                if (fileInfos.Length > 0)
                {
                    // Picks the newest report by file creation time, not by the time stamp in the
                    // file name.
                    var firstOrDefault1 = fileInfos.OrderByDescending(q => q.CreationTime).First();
                    if (firstOrDefault1 != null)
                    {
                        var info = JsonHelper.GetModelFromJsonFile<ReportInfo>(firstOrDefault1.FullName);
                        if (info != null)
                        {
                            return info as T;
                        }
                    }
                }
            }
            if (typeof(T) == typeof(UploadInfo))
            {
                // Compared against FileInfo.Name, which includes the extension, so the key must be
                // the full file name such as "R1.json".
                var firstOrDefault = GetFilesByPath(Path.Combine(_storageFolder, ReportUploadQueueFolderName)).FirstOrDefault(q => q.Name == key);
                if (firstOrDefault != null)
                {
                    var info = JsonHelper.GetModelFromJsonFile<UploadInfo>(firstOrDefault.FullName);
                    if (info != null)
                    {
                        return info as T;
                    }
                }
            }
            if (typeof(T) == typeof(ReportTitleInfo))
            {
                // Takes the first file in the title folder, normally the single
                // ReportTilteProfiles.json written by Store.
                var firstOrDefault = GetFilesByPath(Path.Combine(_storageFolder, ReportTitleFolderName)).FirstOrDefault();
                if (firstOrDefault != null)
                {
                    return JsonHelper.GetModelFromJsonFile<ReportTitleInfo>(firstOrDefault.FullName) as T;
                }
                else
                {
                    return null;
                }
            }
            // 解决医检报告未下载过报告修改后列表刷新后为空问题
            if (typeof(T) == typeof(RemoteImage))
            {
                // A key "R1|D7" reads ExamRecords/R1/Reports/RemoteImages/D7.png; any other number
                // of parts returns null, and the returned Id is the whole key.
                var temp = key.Split('|');
                if (temp.Length == 2)
                {
                    var path = Path.Combine(_storageFolder, temp[0], "Reports", "RemoteImages",
                     $"{temp[1]}{ImageExtension}");
                    if (File.Exists(path))
                    {
                        var remoteimagebytes = File.ReadAllBytes(path);
                        var remort = new RemoteImage
                        {
                            Id = key,
                            ImageBytes = remoteimagebytes
                        };
                        return remort as T;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Only the upload queue is supported, newest file first; entries that fail to parse are
        /// skipped, and every other type yields null.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<T> GetAll<T>()
        {
            if (typeof(T) == typeof(UploadInfo))
            {
                var termTypeInfos = new System.Collections.Generic.List<UploadInfo>();
                var fileInfos = GetFilesByPath(Path.Combine(_storageFolder, ReportUploadQueueFolderName)).OrderByDescending(q => q.CreationTime);
                foreach (var info in fileInfos)
                {
                    var update = JsonHelper.GetModelFromJsonFile<UploadInfo>(info.FullName);
                    if (update != null)
                    {
                        termTypeInfos.Add(update);
                    }
                }
                return termTypeInfos as System.Collections.Generic.IEnumerable<T>;
            }
            return null;
        }

        public override System.Collections.Generic.IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func)
        {
            if (typeof(T) == typeof(ReportInfo))
            {
                var reportInfos = new System.Collections.Generic.List<ReportInfo>();
                // Expects a lambda like x => x.RecordId == recordId with recordId captured from a
                // local variable: the right operand is then a field access on the closure
                // constant. Its value is read by reflection and used as the record folder, while
                // the left operand and the operator are ignored. The member must be a field, or
                // the cast fails.
                if (func.Body is BinaryExpression)
                {
                    var binaryExpression = (BinaryExpression)func.Body;
                    if (binaryExpression.Right is MemberExpression)
                    {
                        var memberExpression = (MemberExpression)binaryExpression.Right;
                        if (memberExpression.Expression is ConstantExpression)
                        {
                            var constantExpression = (ConstantExpression)memberExpression.Expression;
                            var value = (string)((FieldInfo)memberExpression.Member).GetValue(constantExpression.Value);
                            var path = Path.Combine(value, "Reports", "LocalReports");
                            var fileInfos = GetFilesByPath(Path.Combine(_storageFolder, path));
                            foreach (var item in fileInfos)
                            {
                                var info = JsonHelper.GetModelFromJsonFile<ReportInfo>(item.FullName);
                                if (info != null)
                                {
                                    reportInfos.Add(info);
                                }
                            }
                        }
                        // When the right operand is a member access on something other than a
                        // constant, an empty list is returned rather than falling back.
                        return reportInfos as System.Collections.Generic.IEnumerable<T>;
                    }
                }
            }
            // Other types and other expression shapes fall back to the base implementation.
            return base.GetMany(func);
        }

        /// <summary>
        /// Uses the same record-id extraction as GetMany and deletes every report JSON file of that
        /// record; other types and expression shapes delete nothing.
        /// </summary>
        public override void Delete<T>(Expression<Func<T, bool>> func)
        {
            if (typeof(T) == typeof(ReportInfo))
            {
                if (func.Body is BinaryExpression)
                {
                    var binaryExpression = (BinaryExpression)func.Body;
                    if (binaryExpression.Right is MemberExpression)
                    {
                        var memberExpression = (MemberExpression)binaryExpression.Right;
                        if (memberExpression.Expression is ConstantExpression)
                        {
                            var constantExpression = (ConstantExpression)memberExpression.Expression;
                            var value = (string)((FieldInfo)memberExpression.Member).GetValue(constantExpression.Value);
                            var path = Path.Combine(value, "Reports", "LocalReports");
                            var fileInfos = GetFilesByPath(Path.Combine(_storageFolder, path));
                            foreach (var item in fileInfos)
                            {
                                FileHelper.DeleteFile(item.FullName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Here the id is the record id without extension, and ".json" is appended.
        /// </summary>
        public override void Delete<T>(string id)
        {
            if (typeof(T) == typeof(UploadInfo))
            {
                var path = Path.Combine(_storageFolder, ReportUploadQueueFolderName, id + JsonExtension);
                FileHelper.DeleteFile(path);
            }
        }

        /// <summary>
        /// Dispatch is by the type argument T, so a model passed under a base or interface type
        /// deletes nothing.
        /// </summary>
        public override void Delete<T>(T model)
        {
            if (typeof(T) == typeof(UploadInfo))
            {
                var data = model as UploadInfo;
                if (data != null)
                {
                    var path = Path.Combine(_storageFolder, ReportUploadQueueFolderName, data.ReportInfo.RecordId + JsonExtension);
                    FileHelper.DeleteFile(path);
                }
            }
            else if (typeof(T) == typeof(ReportInfo))
            {
                var reportInfo = model as ReportInfo;
                if (reportInfo != null)
                {
                    // Rebuilds the exact path Store used, including the creation-time file name,
                    // so a changed CreateTime misses the file.
                    var path = Path.Combine(_storageFolder, reportInfo.RecordId, ReportFolder, "LocalReports",
                     reportInfo.CreateTime.ToString("yyyyMMddHHmmss") + JsonExtension);
                    FileHelper.DeleteFile(path);
                }
            }
        }

        #endregion
    }
}
