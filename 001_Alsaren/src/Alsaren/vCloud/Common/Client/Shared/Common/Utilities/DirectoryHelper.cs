/*
 * Copies or moves directory trees with System.IO. MoveDirectory copies the whole source tree,
 * nested under its own name, into the destination and deletes the source only after the copy has
 * finished. CopyDirectoryConent instead merges a directory's contents straight into the
 * destination, optionally keeping only files with listed extensions. Existing destination files
 * are overwritten by each copy method.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Log;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class DirectoryHelper
    {
        public static bool MoveDirectory(string sourcePath, string destPath)
        {
            try
            {
                // Any exception from the copy or the delete is logged and returns false; a failure
                // during the copy leaves files already copied in the destination and the source in
                // place.
                CopyDirectory(sourcePath, destPath);
                Directory.Delete(sourcePath, true);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Move directory error:{e}");
                return false;
            }
            return true;
        }

        public static void CopyDirectory(string sourcePath, string destPath)
        {
            var sourceDirectory = new DirectoryInfo(sourcePath);
            // The source's own name is appended, so copying /data/logs into /backup yields
            // /backup/logs; the recursion passes this new directory as the destination to keep the
            // nesting.
            var destDirectoryName = Path.Combine(destPath, sourceDirectory.Name);

            if (!Directory.Exists(destDirectoryName))
            {
                Directory.CreateDirectory(destDirectoryName);
            }
            var files = sourceDirectory.GetFiles();
            foreach (var file in files)
            {
                file.CopyTo(Path.Combine(destDirectoryName, file.Name), true);
            }

            var directories = sourceDirectory.GetDirectories();
            foreach (var subDirectory in directories)
            {
                CopyDirectory(subDirectory.FullName, destDirectoryName);
            }
        }

        public static void CopyDirectoryConent(string sourcePath, string destPath)
        {
            // A missing source directory does nothing and raises no error.
            if (Directory.Exists(sourcePath))
            {
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                var sourceDirectory = new DirectoryInfo(sourcePath);
                var files = sourceDirectory.GetFiles();
                foreach (var file in files)
                {
                    file.CopyTo(Path.Combine(destPath, file.Name), true);
                }

                var directories = sourceDirectory.GetDirectories();
                foreach (var directory in directories)
                {
                    // Unlike CopyDirectory, the source's files land directly in destPath, and each
                    // subdirectory maps to destPath plus its name.
                    string temPath = Path.Combine(destPath, directory.Name);
                    CopyDirectoryConent(directory.FullName, temPath);
                }
            }
        }

        public static void CopyDirectoryConent(string sourcePath, string destPath, System.Collections.Generic.IEnumerable<string> fileExtensions)
        {
            if (Directory.Exists(sourcePath))
            {
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                var sourceDirectory = new DirectoryInfo(sourcePath);
                // FileInfo.Extension includes the leading dot, so entries must look like ".log";
                // Contains uses default string equality, so ".LOG" does not match ".log".
                var files = sourceDirectory.GetFiles().Where(f => fileExtensions.Contains(f.Extension)); 
                foreach (var file in files)
                {
                    file.CopyTo(Path.Combine(destPath, file.Name), true);
                }

                var directories = sourceDirectory.GetDirectories();
                foreach (var directory in directories)
                {
                    string temPath = Path.Combine(destPath, directory.Name);
                    // Every subdirectory is recreated in the destination even when it holds no
                    // matching files, because the recursive call creates destPath first.
                    CopyDirectoryConent(directory.FullName, temPath, fileExtensions);
                }
            }
        }
        
    }
}
