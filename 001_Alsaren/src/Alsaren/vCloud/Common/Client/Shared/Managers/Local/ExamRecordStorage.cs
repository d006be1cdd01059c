/*
 * Keeps exam record files on disk under an ExamRecords folder in the current account's folder,
 * with one subfolder per exam record id. Exam data is saved as JSON in an ExamDataInfoes
 * subfolder, and the three image kinds as raw bytes in ObGraph, WorkSheet and ScanImage
 * subfolders. Downloaded exam data files go under ExamDataFiles, grouped by exam data id. GetMany
 * reads these types back by pulling the exam record id out of the query expression; it hands other
 * types, and expressions it cannot read, to the base class, and DeleteAll does the same for
 * images. The root folder is static and set in OnInitialize, so the static path helper depends on
 * an instance having been initialized.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    internal class ExamRecordStorage : StorageBase
    {
        /// <summary>
        /// Static so that the static GetDownloadExamDataFilesStorgeFolder can build paths; each
        /// OnInitialize overwrites it for all instances.
        /// </summary>
        private static string _storageFolder;
        const string ObGraph = "ObGraph";
        const string WorkSheet = "WorkSheet";
        const string ScanImage = "ScanImage";
        private static string DownloadExamDataFilesFolder = "ExamDataFiles";

        /// <summary>
        /// Builds ExamRecords/{examRecordId}/ExamDataFiles/{examDataId} and creates it if missing;
        /// GetMany reads DownloadedExamDataInfo back from this same layout.
        /// </summary>
        public static string GetDownloadExamDataFilesStorgeFolder(string examRecordId, string examDataId)
        {
            var path = Path.Combine(_storageFolder, examRecordId, DownloadExamDataFilesFolder,
                examDataId);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        protected override void OnInitialize()
        {
            _storageFolder = Path.Combine(PlatformManager.AccountIdFolder, "ExamRecords");
            CreateFolderIfNotExist(_storageFolder);
        }

        public override void StoreMany<T>(IList<T> models)
        {
            // The base StoreMany runs first. For ExamData, each item is then passed to Store,
            // which writes its JSON file.
            base.StoreMany(models);

            if (typeof(T) == typeof(ExamData))
            {
                foreach (var model in models)
                {
                    var examData = model as ExamData;

                    if (examData == null)
                    {
                        continue;
                    }

                    Store(model);
                }
            }
        }

        public override void Store<T>(T model)
        {
            // Exam data is saved as a JSON file named by its Id with no extension, for example
            // ExamRecords/r1/ExamDataInfoes/d1.
            if (model is ExamData examData)
            {
                var folder = Path.Combine(_storageFolder, examData.ExamRecordId, "ExamDataInfoes");
                CreateFolderIfNotExist(folder);
                var json = JsonHelper.SerializerToJsonString(model, false);
                UTF8Encoding encodedJsonString = new UTF8Encoding();
                var data = encodedJsonString.GetBytes(json);
                FileHelper.SaveFile(Path.Combine(folder, examData.Id), data);
                return;
            }

            // The two image subtypes are tested before LocalExamImage because they are accepted as
            // LocalExamImage by SaveLocalImage, so they would also match that last check.
            if (model is ObGraphImage obGraphImage)
            {
                SaveLocalImage(obGraphImage,ObGraph);
                return;
            }

            if (model is WorkSheetImage workSheetImage)
            {
                SaveLocalImage(workSheetImage, WorkSheet);
                return;
            }

            if (model is LocalExamImage localExamImage)
            {
                SaveLocalImage(localExamImage, ScanImage);
            }
        }

        private void SaveLocalImage(LocalExamImage localExamImage,string subFolder)
        {
            var totalFolder = Path.Combine(_storageFolder, localExamImage.ExamRecordId);
            CreateFolderIfNotExist(totalFolder);
            totalFolder = Path.Combine(totalFolder, subFolder);
            CreateFolderIfNotExist(totalFolder);
            // The file name is the image Id itself; GetMany later passes the file name back as the
            // name given to the image constructor.
            var path = Path.Combine(totalFolder, localExamImage.Id);
            var data = localExamImage.ImageBytes;
            FileHelper.SaveFile(path, data);
        }

        public override IEnumerable<T> GetMany<T>(Expression<System.Func<T, bool>> func)
        {
            var type = typeof(T);

            if (type == typeof(LocalExamImage)
                || type == typeof(ObGraphImage)
                || type == typeof(WorkSheetImage)
                || type == typeof(ExamData)
                || type == typeof(DownloadedExamDataInfo))
            {
                // Only a predicate such as x => x.ExamRecordId == recordId is understood: the
                // right operand must be a captured variable, and its closure field is read to get
                // the record id. The left operand and the operator are not checked. A literal on
                // the right is not a MemberExpression, so it goes to the base class.
                if (func.Body is BinaryExpression be)
                {
                    if (be.Right is MemberExpression right)
                    {
                        if (right.Expression is ConstantExpression constantExpression)
                        {
                            var instanceValue = constantExpression.Value;
                            // The member has to be a field, which is how the closure object holds
                            // a captured local.
                            var examRecordId = (string) ((FieldInfo) right.Member).GetValue(instanceValue);

                            List<T> ts = new List<T>();
                            var path = Path.Combine(_storageFolder, examRecordId);
                            // A missing record folder or type subfolder yields an empty list
                            // rather than a call to the base class.
                            if (Directory.Exists(path))
                            {
                                if (type == typeof(ExamData))
                                {
                                    path = Path.Combine(path, "ExamDataInfoes");
                                }

                                if (type == typeof(ObGraphImage))
                                {
                                    path = Path.Combine(path, ObGraph);
                                }
                                else if (type == typeof(WorkSheetImage))
                                {
                                    path = Path.Combine(path, WorkSheet);
                                }
                                else if (type == typeof(LocalExamImage))
                                {
                                    path = Path.Combine(path, ScanImage);
                                }
                                else if (type==typeof(DownloadedExamDataInfo))
                                {
                                    path = Path.Combine(path, DownloadExamDataFilesFolder);
                                }

                                if (Directory.Exists(path))
                                {
                                    if (type == typeof(DownloadedExamDataInfo))
                                    {
                                        // Each subfolder name is an exam data id, and each file
                                        // inside it is one download. For example,
                                        // r1/ExamDataFiles/d1/report.pdf gives Id "report" and
                                        // ExamDataId "d1".
                                        foreach (var folder in Directory.GetDirectories(path))
                                        {
                                            var examDataId = Path.GetFileName(folder);
                                            foreach (var file in Directory.GetFiles(folder))
                                            {
                                                ts.Add(new DownloadedExamDataInfo
                                                {
                                                    Id = Path.GetFileNameWithoutExtension(file),
                                                    ExamDataId = examDataId,
                                                    ExamRecordId = examRecordId,
                                                    FilePath = file
                                                } as T);
                                            }
                                        }

                                        return ts;
                                    }

                                    // Files come in the order Directory.GetFiles returns them,
                                    // which is not guaranteed to be sorted.
                                    foreach (var filePath in Directory.GetFiles(path))
                                    {
                                        T t = null;

                                        if (type == typeof(ExamData))
                                        {
                                            using (StreamReader reader = new StreamReader(filePath))
                                            {
                                                t = JsonHelper.DeserializerJsonResult<ExamData>(reader.ReadToEnd()) as
                                                    T;
                                            }
                                        }
                                        else
                                        {
                                            // The file name becomes the image name, matching the
                                            // Id used as the file name in SaveLocalImage.
                                            var name = Path.GetFileName(filePath);
                                            var data = File.ReadAllBytes(filePath);
                                            if (type == typeof(ObGraphImage))
                                            {
                                                t = new ObGraphImage(name, data, examRecordId) as T;
                                            }
                                            else if (type == typeof(WorkSheetImage))
                                            {
                                                t = new WorkSheetImage(name, data, examRecordId) as T;
                                            }
                                            else if (type == typeof(LocalExamImage))
                                            {
                                                t = new LocalExamImage(name, data, examRecordId) as T;
                                            }
                                        }

                                        // A file whose JSON deserializes to null is skipped.
                                        if (t != null)
                                        {
                                            ts.Add(t);
                                        }
                                    }
                                }
                            }

                            return ts;
                        }
                    }
                }
            }

            return base.GetMany(func);
        }

        internal override void DeleteAll<T>()
        {
            // For LocalExamImage, this clears the files in all three image subfolders of every
            // record, so ObGraph and WorkSheet images are removed as well. Other types go to the
            // base class.
            if (typeof(T) == typeof(LocalExamImage))
            {
                DeleteAllLocalExamImage();
                return;
            }

            base.DeleteAll<T>();
        }

        private void DeleteAllLocalExamImage()
        {
            if (Directory.Exists(_storageFolder))
            {
                foreach (var folder in Directory.GetDirectories(_storageFolder))
                {
                    DeleteFolder(folder, ObGraph);
                    DeleteFolder(folder, WorkSheet);
                    DeleteFolder(folder, ScanImage);
                }
            }
        }

        /// <summary>
        /// Deletes only the files; the subfolders and the record folders themselves stay.
        /// </summary>
        private void DeleteFolder(string folder, string subFolder)
        {
            var path = Path.Combine(folder, subFolder);
            if (Directory.Exists(path))
            {
                foreach (var file in Directory.GetFiles(path))
                {
                    FileHelper.DeleteFile(file);
                }
            }
        }
    }
}
