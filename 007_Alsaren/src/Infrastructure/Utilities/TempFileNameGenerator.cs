/*
 * Supplies file paths inside a configured temporary image folder and deletes that folder at
 * startup. GetTempFileName tries random names there and returns one with no file at the time of
 * the check. It falls back to Path.GetTempFileName in the system temp folder when the folder
 * cannot be created or nine names in a row already exist.
 */
using System;
using System.IO;

namespace Alsaren.Infrastructure.Utilities
{
    public class TempFileNameGenerator
    {
        /// <summary>
        /// Deletes the folder with all its contents. Failures are logged, not thrown, and without
        /// the setting nothing is deleted.
        /// </summary>
        public static void Initialize()
        {
            var imgPath = ResourceManager.GetValue("PathManager", "TempImage", string.Empty);
            try
            {
                if (!string.IsNullOrEmpty(imgPath) && Directory.Exists(imgPath))
                {
                    Directory.Delete(imgPath, true);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed to clean up folder {0}. ex:{1}", imgPath, e.Message);
            }
        }

        public static string GetTempFileName()
        {
            // Defaults to the system temp path, so a folder is available even without the setting.
            var imgPath = ResourceManager.GetValue("PathManager", "TempImage", Path.GetTempPath());//Get tempFileName Path

            try
            {
                Directory.CreateDirectory(imgPath);
            }
            catch (Exception)
            {
                return Path.GetTempFileName();
            }

            var tried = 0;
            FileInfo fileInfo;
            do
            {
                fileInfo = new FileInfo(Path.Combine(imgPath, Path.GetRandomFileName()));
                ++tried;

                // Reached on the tenth name before its existence is checked, so nine collisions
                // are enough to fall back.
                if (tried >= 10)
                {
                    fileInfo = new FileInfo(Path.GetTempFileName());
                    Logger.WriteLineError("Failed to create a random file. use system default name {0}", fileInfo.FullName);
                    return fileInfo.FullName;
                }
            } while (fileInfo.Exists);

            return fileInfo.FullName;
        }
    }
}
