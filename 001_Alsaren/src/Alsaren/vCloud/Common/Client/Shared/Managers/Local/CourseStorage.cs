/*
 * Stores course images as PNG files and one course-extension settings file as JSON, all in a
 * Course folder inside the current account's folder. Store, Get and Delete branch on the model
 * type. Images are found by Id plus ".png", while Get finds the settings file by a name match.
 * GetAll lists the whole folder and skips the settings file. The folder path is only set in
 * OnInitialize, which has to run before the other calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    internal class CourseStorage : StorageBase
    {
        private const string ImageExtension = ".png";
        private const string CourseExtension = "CourseExtension.txt";
        private string _courseFolder;

        protected override void OnInitialize()
        {
            _courseFolder = Path.Combine(PlatformManager.AccountIdFolder, "Course");
            CreateFolderIfNotExist(_courseFolder);
        }

        public override void Store<T>(T model)
        {
            if (model is CourseImageData imageData)
            {
                var path = Path.Combine(_courseFolder, imageData.Id + ImageExtension);
                var data = imageData.ImageDatas;
                // Path is set on the model even when there are no bytes and nothing is saved.
                imageData.Path = path;

                if (data != null && data.Any())
                {
                    FileHelper.SaveFile(path, data);
                }
            }

            if (model is CourseExtensions courseExtension)
            {
                var path = Path.Combine(_courseFolder, CourseExtension);
                var data = courseExtension.Values;

                // An extensions object with no values writes nothing, so an earlier settings file
                // on disk stays as it was.
                if (data != null && data.Any())
                {
                    FileHelper.SaveToJsonFile(courseExtension, path);
                }
            }
        }

        public override T Get<T>(string key)
        {
            if (typeof(T) == typeof(CourseImageData))
            {
                var path = Path.Combine(_courseFolder, key + ImageExtension);
                if (File.Exists(path))
                {
                    var data = File.ReadAllBytes(path);
                    return new CourseImageData()
                    {
                        Id = key,
                        ImageDatas = data,
                        Path = path
                    } as T;
                }
            }

            // A missing image file falls through to here and then to the default return.
            if (typeof(T) == typeof(CourseExtensions))
            {
                // Takes the first file whose name contains the settings file name, not only an
                // exact match.
                var file = GetFilesByPath(_courseFolder).FirstOrDefault(f => f.Name.Contains(CourseExtension));
                if (file != null)
                {
                    var value = JsonHelper.GetModelFromJsonFile<CourseExtensions>(file.FullName);
                    if (value != null)
                    {
                        return value as T;
                    }
                }
            }

            return default;
        }

        public override IEnumerable<T> GetAll<T>()
        {
            // Every file in the folder except the extension settings file is read as an image,
            // and the returned models have no Path set.
            var files = GetFilesByPath(_courseFolder);
            List<CourseImageData> courseImages = new List<CourseImageData>();
            foreach (var file in files)
            {
                if (file.Name == CourseExtension)
                {
                    continue;
                }

                var data = File.ReadAllBytes(file.FullName);
                CourseImageData model = new CourseImageData
                {
                    Id = Path.GetFileNameWithoutExtension(file.FullName),
                    ImageDatas = data
                };
                courseImages.Add(model);
            }

            // The as cast yields null unless a List of CourseImageData converts to IEnumerable<T>,
            // that is, unless T is CourseImageData or a reference type it derives from.
            return courseImages as IEnumerable<T>;
        }

        public override void Delete<T>(T model)
        {
            if (model is CourseImageData imageData)
            {
                var path = Path.Combine(_courseFolder, imageData.Id + ImageExtension);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            if (model is CourseExtensions)
            {
                var path = Path.Combine(_courseFolder, CourseExtension);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
}
