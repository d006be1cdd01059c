/*
 * Provides static directory operations that mostly forward to a swappable IAlsarenIOProvider, so
 * the backing file system can be replaced through Initialize. The static constructor installs
 * AlsarenIOProvider.Instance before first use. AlsarenDirectoryInfo calls back into these methods
 * for its listing, creation, move and delete work, and CreateSubdirectory reuses CreateDirectory
 * after checking the name. GetParent and GetDirectoryRoot are the exceptions: they call
 * System.IO.Directory directly.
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
    public static class AlsarenDirectory
    {
        /// <summary>
        /// This is separate from AlsarenFile's provider; both are set from
        /// AlsarenIOProvider.Instance unless Initialize is called.
        /// </summary>
        private static IAlsarenIOProvider _ioProvider;

        /// <summary>
        /// Runs once before the first member access, so every call has a provider unless Initialize
        /// later replaces it.
        /// </summary>
        static AlsarenDirectory()
        {
            Initialize(AlsarenIOProvider.Instance);
        }

        /// <summary>
        /// Replaces the provider for every later call on this class. Because the method is
        /// internal, only this assembly can swap it.
        /// </summary>
        internal static void Initialize(IAlsarenIOProvider ioProvider)
        {
            _ioProvider = ioProvider;
        }

        public static bool Exists(string path)
        {
            return _ioProvider.DirectoryExists(path);
        }

        /// <summary>
        /// The defaults list only the top level with the ASTERISK pattern; what a null result means
        /// is up to the provider, and AlsarenDirectoryInfo guards against one.
        /// </summary>
        public static string[] GetFiles(string path, string searchPattern = CommonDefine.ASTERISK,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _ioProvider.GetFiles(path, searchPattern, searchOption);
        }

        public static string[] GetFileSystemEntries(string path, string searchPattern = CommonDefine.ASTERISK,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _ioProvider.GetFileSystemEntries(path, searchPattern, searchOption);
        }

        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern = CommonDefine.ASTERISK,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _ioProvider.EnumerateFiles(path, searchPattern, searchOption);
        }

        public static IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern = CommonDefine.ASTERISK,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _ioProvider.EnumerateFileSystemEntries(path, searchPattern, searchOption);
        }

        public static string[] GetDirectories(string path, string searchPattern = CommonDefine.ASTERISK,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _ioProvider.GetDirectories(path, searchPattern, searchOption);
        }

        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern = CommonDefine.ASTERISK,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _ioProvider.EnumerateDirectories(path, searchPattern, searchOption);
        }

        [SuppressMessage("Usage", "CA2208:正确实例化参数异常", Justification = "<挂起>")]
        public static AlsarenDirectoryInfo GetParent(string path)
        {
            // Uses System.IO.Directory instead of the provider, so a swapped provider has no
            // effect here. A root path has no parent and yields null.
            var parent = Directory.GetParent(path);
            if (parent == null)
                return null;
            return new AlsarenDirectoryInfo(parent.FullName);
        }

        /// <summary>
        /// Also bypasses the provider. It returns the root of the given path, such as the drive
        /// root on Windows.
        /// </summary>
        public static string GetDirectoryRoot(string path)
        {
            return Directory.GetDirectoryRoot(path);
        }

        [SuppressMessage("Usage", "CA2208:正确实例化参数异常", Justification = "<挂起>")]
        public static AlsarenDirectoryInfo CreateDirectory(string path)
        {
            // The returned info wraps the path as given, which is normalised to a full path by the
            // AlsarenDirectoryInfo constructor.
            _ioProvider.CreateDirectory(path);
            return new AlsarenDirectoryInfo(path);
        }

        /// <summary>
        /// Internal helper behind AlsarenDirectoryInfo.CreateSubdirectory. It rejects a null or
        /// empty name before combining. Path.Combine returns its second argument when that argument
        /// is rooted, so a rooted name creates that path instead of a child of path.
        /// </summary>
        internal static AlsarenDirectoryInfo CreateSubdirectory(string path, string subDirectoryName)
        {
            if (subDirectoryName == null)
            {
                throw new ArgumentNullException(nameof(subDirectoryName));
            }

            if (subDirectoryName == string.Empty)
            {
                throw new ArgumentException(nameof(subDirectoryName));
            }

            return CreateDirectory(Path.Combine(path, subDirectoryName));
        }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public static void Move(string sourceDirName, string destDirName)
        {
            // Forwards source and destination unchanged; the provider decides what happens when
            // the destination exists.
            _ioProvider.MoveDirectory(sourceDirName, destDirName);
        }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public static void Delete(string path, bool recursive = false)
        {
            // Non-recursive by default; the recursive flag is passed to the provider, which
            // decides how a non-empty directory is handled.
            _ioProvider.DeleteDirectory(path, recursive);
        }
    }
}
