/*
 * Implements IAlsarenIOProvider by forwarding each call to the static File and Directory methods
 * or to FileInfo, catching nothing, so each method's results and exceptions are those of the
 * System.IO call it wraps. The class has no fields, so the one Instance can be shared by every
 * caller. The time setters take an isDirectory flag to pick File or Directory, while the matching
 * getters always use File.
 */
using System.Collections.Generic;

namespace System.IO
{
    /// <summary>
    /// The default IAlsarenIOProvider: the local file system through System.IO.
    /// </summary>
    public class AlsarenIOProvider : IAlsarenIOProvider
    {
        /// <summary>
        /// Built once when the type is initialized; the implicit public constructor still allows
        /// more instances, which behave the same.
        /// </summary>
        public static AlsarenIOProvider Instance { get; } = new AlsarenIOProvider();

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// FileShare.Read lets other handles read but not write while this stream is open; the
        /// caller owns the returned stream and must dispose it.
        /// </summary>
        public Stream NewFileStream(string path, FileMode mode, FileAccess access, FileShare share = FileShare.Read, int bufferSize = 4096,
            FileOptions options = FileOptions.None)
        {
            return new AlsarenFileStream(path, mode, access, share, bufferSize, options);
        }

        public string[] GetFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public string[] GetFileSystemEntries(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.GetFileSystemEntries(path, searchPattern, searchOption);
        }

        /// <summary>
        /// GetFiles fills an array before it returns, but the Enumerate methods yield entries
        /// lazily as the caller iterates, so IO errors met during the walk surface while iterating.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }

        public IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateFileSystemEntries(path, searchPattern, searchOption);
        }

        public string[] GetDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.GetDirectories(path, searchPattern, searchOption);
        }

        public IEnumerable<string> EnumerateDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateDirectories(path, searchPattern, searchOption);
        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException when the file does not exist or the path
        /// names a directory.
        /// </summary>
        public long GetFileLength(string fullPath)
        {
            return new FileInfo(fullPath).Length;
        }

        /// <summary>
        /// isDirectory is not checked against the disk; it only selects the Directory or the File
        /// method.
        /// </summary>
        public void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc, bool isDirectory)
        {
            if (isDirectory)
            {
                Directory.SetLastWriteTimeUtc(path, lastWriteTimeUtc);
            }
            else
            {
                File.SetLastWriteTimeUtc(path, lastWriteTimeUtc);
            }
        }

        /// <summary>
        /// Has no isDirectory flag and always calls File.GetLastWriteTimeUtc.
        /// </summary>
        public DateTime GetLastWriteTimeUtc(string path)
        {
            return File.GetLastWriteTimeUtc(path);
        }

        public void SetCreationTimeUtc(string path, DateTime creationTimeUtc, bool isDirectory)
        {
            if (isDirectory)
            {
                Directory.SetCreationTimeUtc(path, creationTimeUtc);
            }
            else
            {
                File.SetCreationTimeUtc(path, creationTimeUtc);
            }
        }

        public DateTime GetCreationTimeUtc(string path)
        {
            return File.GetCreationTimeUtc(path);
        }

        public DateTime GetLastAccessTimeUtc(string path)
        {
            return File.GetLastAccessTimeUtc(path);
        }

        public void SetLastAccessTimeUtc(string path, DateTime lastAccessTimeUtc, bool isDirectory)
        {
            if (isDirectory)
            {
                Directory.SetLastAccessTimeUtc(path, lastAccessTimeUtc);
            }
            else
            {
                File.SetLastAccessTimeUtc(path, lastAccessTimeUtc);
            }
        }

        public void MoveDirectory(string sourceDirName, string destDirName)
        {
            Directory.Move(sourceDirName, destDirName);
        }

        /// <summary>
        /// With recursive false, Directory.Delete throws IOException if the directory is not empty.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive = false)
        {
            Directory.Delete(path, recursive);
        }

        public void SetAttributes(string path, FileAttributes fileAttributes)
        {
            File.SetAttributes(path, fileAttributes);
        }

        /// <summary>
        /// With overwrite false, File.Copy throws IOException if destFileName already exists.
        /// </summary>
        public void CopyFile(string sourceFileName, string destFileName, bool overwrite = false)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Encrypts the file in place for the current user with the file system's encryption;
        /// File.Encrypt throws where the platform or the file system does not support it.
        /// </summary>
        public void Encrypt(string path)
        {
            File.Encrypt(path);
        }

        /// <summary>
        /// The two-argument File.Move does not overwrite: it throws if dest already exists.
        /// </summary>
        public void MoveFile(string source, string dest)
        {
            File.Move(source, dest);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Creates any missing parent directories and does nothing if the directory already exists.
        /// </summary>
        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Holds nothing, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
