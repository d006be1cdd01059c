/*
 * Represents one file by an absolute path fixed at construction and forwards most operations to
 * the static AlsarenFile class, so they go through its provider. The name, extension and directory
 * are derived from the path string alone, while Exists and Length query the provider on every
 * read.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace System.IO
{
    /// <summary>
    /// 模仿<see cref="FileInfo"/>的文件操作类。
    /// 不同点：
    ///     1. 检测路径不合法时不抛<see cref="ArgumentException"/>；
    /// </summary>
    [DebuggerDisplay("FullName = {FullName}")]
    public class AlsarenFileInfo : AlsarenFileSystemEntry
    {
        private readonly string _name;
        public override string Name => _name;

        public override bool Exists => AlsarenFile.Exists(FullPath);

        public string Extension => Path.GetExtension(FullPath);

        public long Length => AlsarenFile.GetFileLength(FullPath);

        public string DirectoryName => Path.GetDirectoryName(FullPath);

        public AlsarenDirectoryInfo Directory
        {
            get
            {
                string directoryName = DirectoryName;
                // A path with no directory part, such as a root, gives null here instead of a
                // directory info.
                if (directoryName == null)
                    return null;
                return new AlsarenDirectoryInfo(directoryName);
            }
        }

        [SuppressMessage("Usage", "CA2208:正确实例化参数异常", Justification = "<挂起>")]
        public AlsarenFileInfo(string fileName)
        {
            // Null and empty names are refused. Any other name is made absolute with
            // Path.GetFullPath.
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (fileName == string.Empty)
            {
                throw new ArgumentException(nameof(fileName));
            }

            FullPath = Path.GetFullPath(fileName);
            // The name is taken from the argument as given, not from the full path, so
            // data\report.txt gives report.txt and a name ending in a separator gives an empty
            // name.
            _name = Path.GetFileName(fileName);
        }

        #region File Operations

        public Stream OpenRead()
        {
            return AlsarenFile.OpenRead(FullPath);
        }

        /// <summary>
        /// This opens a AlsarenFileStream directly and bypasses AlsarenFile's provider, unlike the
        /// other operations here.
        /// </summary>
        public Stream Open(FileMode mode, FileAccess access = FileAccess.ReadWrite, FileShare share = FileShare.None)
        {
            return new AlsarenFileStream(FullPath, mode, access, share, 4096, FileOptions.None);
        }

        public Stream Create(int bufferSize = 4096, FileOptions options = FileOptions.None)
        {
            return AlsarenFile.Create(FullPath, bufferSize, options);
        }

        public void Delete()
        {
            AlsarenFile.Delete(FullPath);
        }

        public void CopyTo(string destFileName, bool overwrite = false)
        {
            AlsarenFile.Copy(FullPath, destFileName, overwrite);
        }

        public void MoveTo(string destFileName)
        {
            // FullPath is not updated after the move, so this object still refers to the old path.
            AlsarenFile.Move(FullPath, destFileName);
        }

        #endregion
    }
}
