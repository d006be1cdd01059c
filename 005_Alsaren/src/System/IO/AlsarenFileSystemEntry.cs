/*
 * Serves as the base for the file and directory info classes. It holds the absolute path set by
 * the subclass constructors and exposes timestamps that are read and written through AlsarenFile
 * on every access, with no caching. The local-time properties convert to and from the UTC ones.
 * The setters tell the provider whether the entry is a directory by checking its runtime type.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.IO
{
    /// <summary>
    /// 模仿<see cref="FileSystemInfo"/>检测路径不合法时不自动抛出异常的基类。
    /// 不同点：
    ///     1. 检测路径不合法时不抛<see cref="ArgumentException"/>；
    /// </summary>
    public abstract class AlsarenFileSystemEntry : IAlsarenFileSystemEntry
    {
        #region Properties

        public abstract string Name { get; }

        public abstract bool Exists { get; }

        /// <summary>
        /// Set once by each subclass constructor after Path.GetFullPath; FullName and ToString
        /// expose it.
        /// </summary>
        protected string FullPath { get; set; }
        public string FullName => FullPath;

        [SuppressMessage("Usage", "CA2245:不要将某个属性自行赋值", Justification = "<挂起>")]
        public DateTime LastWriteTimeUtc
        {
            get => AlsarenFile.GetLastWriteTimeUtc(FullPath);
            set => AlsarenFile.SetLastWriteTimeUtc(FullPath, value, this is AlsarenDirectoryInfo);
        }

        public DateTime LastWriteTime
        {
            // For example, in a zone eight hours ahead of UTC, a UTC write time of 02:00 reads as
            // 10:00 local, and setting 10:00 local writes 02:00 UTC.
            get => LastWriteTimeUtc.ToLocalTime();
            set => LastWriteTimeUtc = value.ToUniversalTime();
        }

        [SuppressMessage("Usage", "CA2245:不要将某个属性自行赋值", Justification = "<挂起>")]
        public DateTime CreationTimeUtc
        {
            get => AlsarenFile.GetCreationTimeUtc(FullPath);
            set => AlsarenFile.SetCreationTimeUtc(FullPath, value, this is AlsarenDirectoryInfo);
        }

        public DateTime CreationTime
        {
            get => CreationTimeUtc.ToLocalTime();
            set => CreationTimeUtc = value.ToUniversalTime();
        }

        [SuppressMessage("Usage", "CA2245:不要将某个属性自行赋值", Justification = "<挂起>")]
        public DateTime LastAccessTimeUtc
        {
            get => AlsarenFile.GetLastAccessTimeUtc(FullPath);
            set => AlsarenFile.SetLastAccessTimeUtc(FullPath, value, this is AlsarenDirectoryInfo);
        }

        public DateTime LastAccessTime
        {
            get => LastAccessTimeUtc.ToLocalTime();
            set => LastAccessTimeUtc = value.ToUniversalTime();
        }


        #endregion

        public override string ToString()
        {
            return FullPath;
        }
    }
}
