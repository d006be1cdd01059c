/*
 * Keeps one process-wide mapping from file tokens to image names, persisted as JSON at
 * ExamRecords/ImageMapping.json under the account folder. SetUserId sets the file path and loads
 * the mapping, so it has to run before Save or Load can reach the file. Save writes the whole
 * mapping back to that file. Failures in either direction are logged and not thrown.
 */
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report
{
    public static class ImageMappingManager
    {        
        private static string _userId = string.Empty;
        private static string _mappingFile;
        public static FileMapping ImageMapping = new FileMapping();
        public static void SetUserId(string userId)
        {
            // Calling again with the same id does nothing, so the file is not reread. _userId
            // starts empty, so the first non-empty id always loads.
            if (!_userId.Equals(userId))
            {
                _userId = userId;
                _mappingFile = Path.Combine(Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder,
                    "ExamRecords"), "ImageMapping.json");
                Load();
            }
        }

        public static void Save()
        {
            try
            {
                // Writes the whole mapping, replacing the file's contents.
                FileHelper.SaveToJsonFile(ImageMapping, _mappingFile);
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError($"SaveImageMapping exception:{e}");
            }
        }

        private static void Load()
        {
            try
            {
                // When the file does not exist, ImageMapping is left as it was.
                if (File.Exists(_mappingFile))
                {
                    ImageMapping = JsonHelper.GetModelFromJsonFile<FileMapping>(_mappingFile);
                    // Ensures the list exists after deserialising, so GetImageName can iterate it.
                    if (ImageMapping.ImageTokenMapping == null)
                    {
                        ImageMapping.ImageTokenMapping = new List<ImageTokenMapping>();
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError($"LoadImageMapping exception:{e}");
            }
        }

        public static string GetImageName(string fileToken)
        {
            // Linear search in which the first matching token wins. No match gives an empty
            // string.
            foreach (var token in ImageMapping.ImageTokenMapping)
            {
                if (token.Token == fileToken)
                {
                    return token.ImageName;
                }
            }

            return string.Empty;
        }
    }
}
