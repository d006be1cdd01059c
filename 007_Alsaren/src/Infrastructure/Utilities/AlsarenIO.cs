/*
 * File and folder helpers for copying, moving and deleting on disk. CopyFile streams the source
 * through a fixed-size buffer into a write-through destination, pausing briefly after each
 * configured amount of data, then copies the source's timestamps; CopyFolder and MoveFile both
 * build on it. CopyFolder and DeleteFolder walk directory trees recursively, files first and
 * subfolders after. MoveFile renames directly when both paths share a root and otherwise copies,
 * compares sizes and deletes the source.
 */
using System;
using System.IO;
using System.Threading;

namespace Alsaren.Infrastructure.Utilities
{
    public class AlsarenIO
    {
        /// <summary>
        /// Chunk size used by the copy and move overloads that take no buffer size.
        /// </summary>
        public const int BufferSize = 64 * 1024;
        /// <summary>
        /// Larger chunk size callers can pass as bufferSize.
        /// </summary>
        public const int BigBufferSize = 32 * 1024 * 1024;

        const double Mb = 1024 * 1024.0;

        public static void CopyFile(string source, string dest, int bufferSize)
        {
            // Throttle settings read from the IO section, defaulting to 32 MB and 10 ms; an
            // interval of 0 or less turns the pauses off.
            var sleepSizeInMbThreshold = ResourceManager.GetValue<double>("IO", "SleepSizeInMbThreshold", 32.0);
            var sleepInterval = ResourceManager.GetValue<int>("IO", "SleepInterval", 10);

            FileInfo srcInfo = new FileInfo(source);
            DateTime creation = srcInfo.CreationTimeUtc;
            DateTime lastAccess = srcInfo.LastAccessTimeUtc;
            DateTime lastWrite = srcInfo.LastWriteTimeUtc;
            using (FileStream srcStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // FileMode.Create overwrites an existing destination; WriteThrough asks the system
                // to write through its cache to the device instead of holding the data there.
                using (FileStream destStream = new FileStream(dest, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, bufferSize, FileOptions.WriteThrough))
                {
                    int len;
                    byte[] buffer = new byte[bufferSize];
                    var copied = 0L;
                    while ((len = srcStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        destStream.Write(buffer, 0, len);
                        copied += len;
                        // With the defaults and the 64 KB buffer, copied reaches 32 MB after 512
                        // full reads, the thread sleeps 10 ms and the counter restarts at zero.
                        if (copied >= sleepSizeInMbThreshold * Mb && sleepInterval > 0)
                        {
                            Thread.Sleep(sleepInterval);
                            copied = 0;
                        }
                    }
                }
            }
            // Timestamps are applied after both streams are closed, since the writes themselves
            // would otherwise update the destination's times.
            File.SetCreationTimeUtc(dest, creation);
            File.SetLastWriteTimeUtc(dest, lastWrite);
            File.SetLastAccessTimeUtc(dest, srcInfo.LastAccessTimeUtc);
        }

        public static void CopyFile(string source, string dest)
        {
            CopyFile(source, dest, BufferSize);
        }

        public static void CopyFolder(string source, string dest)
        {
            CopyFolder(new DirectoryInfo(source), new DirectoryInfo(dest));
        }

        public static void CopyFolder(DirectoryInfo source, DirectoryInfo dest)
        {
            // A missing source folder throws IOException before anything is created.
            if (!source.Exists)
            {
                throw new IOException(string.Format("Src {0} does not exist", source.FullName));
            }

            // Folder timestamps are copied only when this call created the destination; an
            // existing destination keeps its own times while its files are overwritten.
            bool copyDateTime = false;
            if (!dest.Exists)
            {
                dest.Create();
                copyDateTime = true;
            }

            foreach (var fileInfo in source.GetFiles())
            {
                CopyFile(fileInfo.FullName, Path.Combine(dest.FullName, fileInfo.Name), BufferSize);
            }

            foreach (var dirInfo in source.GetDirectories())
            {
                CopyFolder(dirInfo, new DirectoryInfo(Path.Combine(dest.FullName, dirInfo.Name)));
            }

            // Applied after the contents are copied, because adding entries changes the folder's
            // write time.
            if (copyDateTime)
            {
                dest.LastAccessTimeUtc = source.LastAccessTimeUtc;
                dest.LastWriteTimeUtc = source.LastWriteTimeUtc;
                dest.CreationTimeUtc = source.CreationTimeUtc;
            }
        }

        public static void DeleteFolder(string folder)
        {
            DeleteFolder(new DirectoryInfo(folder));
        }

        public static void DeleteFolder(DirectoryInfo folder)
        {
            // Deletes files and then subfolders first, since a non-recursive DirectoryInfo.Delete
            // needs the folder to be empty.
            if (!folder.Exists)
            {
                throw new IOException(string.Format("Src {0} does not exist", folder.FullName));
            }

            foreach (var file in folder.GetFiles())
            {
                file.Delete();
            }

            foreach (var subFolder in folder.GetDirectories())
            {
                DeleteFolder(subFolder);
            }

            folder.Delete(); 
        }

        public static void MoveFile(string source, string dest, int bufferSize)
        {
            // Roots are compared ignoring case, so C:\a and c:\b count as the same root and
            // File.Move is used.
            string sourceRoot = Path.GetPathRoot(source);
            string destRoot = Path.GetPathRoot(dest);

            string destDirectory = Path.GetDirectoryName(dest);
            // Creates the destination folder first so both File.Move and the copy have somewhere
            // to write.
            if (destDirectory != null && !Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }

            if (string.Compare(sourceRoot, destRoot, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                File.Move(source, dest);
            }
            else
            {
                CopyFile(source, dest, bufferSize);
                // The source is removed only when the copy exists with the same length; otherwise
                // FileFormatException is thrown and the source is left in place.
                if (File.Exists(dest))
                {
                    FileInfo srcInfo = new FileInfo(source);
                    FileInfo destInfo = new FileInfo(dest);

                    if (srcInfo.Length == destInfo.Length)
                    {
                        // Resets attributes such as read-only so the delete is not refused.
                        File.SetAttributes(source, FileAttributes.Normal);
                        File.Delete(source);

                    }
                    else
                    {
                        throw new FileFormatException("dest file size is not match source file size.");
                    }
                }
            }
        }

        public static void MoveFile(string source, string dest)
        {
            MoveFile(source, dest, BufferSize);
        }
    }
}
