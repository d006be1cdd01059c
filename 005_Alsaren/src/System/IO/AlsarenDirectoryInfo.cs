/*
 * Represents one directory by an absolute path fixed at construction. Its name, parent and root
 * are derived from that path string, while existence checks, listings and changes go through the
 * static AlsarenDirectory class and so through its provider. A trailing separator is trimmed
 * before the name and parent are taken, so a path gives the same results with or without it.
 * Listings wrap each returned path in a new info object.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace System.IO
{
    /// <summary>
    /// 模仿<see cref="DirectoryInfo"/>的文件操作类。
    /// 不同点：不检测路径不合法自动抛异常。
    /// </summary>
    [DebuggerDisplay("FullPath = {FullPath}")]
    public class AlsarenDirectoryInfo : AlsarenFileSystemEntry
    {
        /// <summary>
        /// Computed once in the constructor from FullPath, so it does not follow later moves on
        /// disk.
        /// </summary>
        private readonly string _name;

        public override string Name => _name;

        public override bool Exists => AlsarenDirectory.Exists(FullPath);

        #region Properties

        public AlsarenDirectoryInfo Parent
        {
            get
            {
                AlsarenDirectoryInfo parent = null;
                // Trimming first matters: for C:\data\logs\ Path.GetDirectoryName alone would give
                // C:\data\logs, but after trimming it gives C:\data. A root path gives null, so
                // Parent is null for a root.
                string parentPath = Path.GetDirectoryName(TrimEndSeparator(FullPath));
                if (parentPath != null)
                {
                    parent = new AlsarenDirectoryInfo(parentPath);
                }
                return parent;
            }
        }

        [SuppressMessage("Usage", "CA2208:正确实例化参数异常", Justification = "<挂起>")]
        public AlsarenDirectoryInfo Root => new AlsarenDirectoryInfo(Path.GetPathRoot(FullPath));

        [SuppressMessage("Usage", "CA2208:正确实例化参数异常", Justification = "<挂起>")]
        public AlsarenDirectoryInfo(string path)
        {
            // Null and empty paths are refused. Any other path is made absolute with
            // Path.GetFullPath, with relative paths resolved against the current directory.
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (path == string.Empty)
            {
                throw new ArgumentException(nameof(path));
            }

            FullPath = Path.GetFullPath(path);
            _name = GetDirName(FullPath);
        }

        private static string GetDirName(string fullPath)
        {
            string dirName;
            // A full path of three characters or fewer, such as C:\, is used whole as the name.
            // Longer paths give their last segment, so C:\data\logs\ gives logs.
            if (fullPath.Length > 3)         // 适配 AlsarenIO.IsPathFolder
            {
                dirName = Path.GetFileName(TrimEndSeparator(fullPath));
            }
            else
            {
                dirName = fullPath;
            }
            return dirName;
        }

        // 适配 AlsarenIO.IsPathFolder
        private static string TrimEndSeparator(string fullPath)
        {
            string trimedPath = fullPath;
            // Removes only one trailing separator, and only when the path is longer than three
            // characters, so a root such as C:\ keeps its separator.
            if (trimedPath.Length > 3 && AlsarenIO.EndsWith(trimedPath, Path.DirectorySeparatorChar))
            {
                trimedPath = fullPath.Substring(0, fullPath.Length-1);
            }
            return trimedPath;
        }

        #endregion

        #region Methods

        public AlsarenFileInfo[] GetFiles(string searchPattern = CommonDefine.ASTERISK, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var result = new List<AlsarenFileInfo>();
            string[] fileNames = AlsarenDirectory.GetFiles(FullPath, searchPattern, searchOption);
            // A null listing from the provider becomes an empty array instead of throwing.
            if (fileNames != null)
            {
                foreach (var file in fileNames)
                {
                    result.Add(new AlsarenFileInfo(file));
                }
            }
            return result.ToArray();
        }

        public AlsarenDirectoryInfo[] GetDirectories(string searchPattern = CommonDefine.ASTERISK, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var result = new List<AlsarenDirectoryInfo>();
            string[] directoryPaths = AlsarenDirectory.GetDirectories(FullPath, searchPattern, searchOption);
            // Same null guard as GetFiles. Each returned path is wrapped, so the constructor
            // normalises every entry to a full path.
            if (directoryPaths != null)
            {
                foreach (var directory in directoryPaths)
                {
                    result.Add(new AlsarenDirectoryInfo(directory));
                }
            }
            return result.ToArray();
        }

        #endregion

        #region Directory Operations

        public void Create()
        {
            AlsarenDirectory.CreateDirectory(FullPath);
        }

        public void Delete(bool recursive = false)
        {
            AlsarenDirectory.Delete(FullPath, recursive);
        }

        public void MoveTo(string destDirName)
        {
            // FullPath is not updated, so this object still refers to the old location after the
            // move.
            AlsarenDirectory.Move(FullPath, destDirName);
        }

        public AlsarenDirectoryInfo CreateSubdirectory(string path)
        {
            // Combines the given name under this directory and returns info for the created
            // directory.
            return AlsarenDirectory.CreateSubdirectory(FullPath, path);
        }

        #endregion
    }
}
