/*
 * Provides file and folder helpers that copy, move, delete and size files through the Alsaren file
 * types, keeping the source timestamps on copies and optionally throttling copies by sleeping
 * after each configured amount of data. NativeStreamFactory is a separate lazily created singleton
 * that hands out streams from two delegates installed by InitNativeStreamCreator, which must run
 * before either Get method. AlsarenIO's static constructor installs a default IO provider, and
 * Initialize swaps it for AlsarenFile and AlsarenDirectory as well. File and folder moves on the
 * same root are done by moving each file; across roots they become a copy followed by deletion of
 * the source.
 */
using Alsaren.Infrastructure;

namespace System.IO
{
    using System.Runtime.InteropServices.ComTypes;
    using System.Text.RegularExpressions;
    using Alsaren.Infrastructure.Utilities;

    public sealed class NativeStreamFactory
    {
        #region Variables

        /// <summary>
        /// Both delegates stay null until InitNativeStreamCreator runs, so calling
        /// GetNativeFileStream or GetNativeMemoryStream before then throws NullReferenceException.
        /// </summary>
        private CreateNativeFileStream _fileCreator;
        private CreateNativeMemoryStream _memCreator;

        private static NativeStreamFactory _instance;
        #endregion

        /// <summary>
        /// Created on first access; the private constructor leaves no other way to get an instance.
        /// </summary>
        public static NativeStreamFactory Instance => _instance ?? (_instance = new NativeStreamFactory());

        private NativeStreamFactory()
        {
        }

        #region Functions

        public delegate Stream CreateNativeFileStream(string filePath, FileAccess access);

        public delegate Stream CreateNativeMemoryStream();

        /// <summary>
        /// A later call replaces both delegates; passing null for one makes its matching Get method
        /// fail when invoked.
        /// </summary>
        public void InitNativeStreamCreator(CreateNativeFileStream fileCreator, CreateNativeMemoryStream memCreator)
        {
            _fileCreator = fileCreator;
            _memCreator = memCreator;
        }

        public Stream GetNativeFileStream(string path, FileAccess access)
        {
            return _fileCreator(path, access);
        }

        public Stream GetNativeMemoryStream()
        {
            return _memCreator();
        }

        #endregion
    }

    public static class AlsarenIO
    {
        public const double BytesPerGb = 1.024e+9;

        /// <summary>
        /// 65,536 bytes, the default chunk size for copies and moves in this class.
        /// </summary>
        public const int BufferSize = 1024 * 64;

        public const int BigBufferSize = 1024 * 1024 * 32;

        /// <summary>
        /// Bytes in one mebibyte (1,048,576), used to turn _sleepSize into a byte threshold.
        /// </summary>
        private const double Mb = 1.048576e+6;

        public const int DefaultBufferSize = 4096;

        /// <summary>
        /// Throttle settings from SetSleepParameter. Both start at zero, and with an interval of
        /// zero no copy ever sleeps.
        /// </summary>
        private static double _sleepSize;

        private static int _sleepIntervalInMs;

        private static Regex _fileNameFilter;

        private static IAlsarenIOProvider _ioProvider;

        /// <summary>
        /// Built on first use as a character class of every invalid file-name and path character,
        /// escaped so that characters with regex meaning match literally.
        /// </summary>
        private static Regex FileNameFilter
        {
            get
            {
                if (_fileNameFilter == null)
                {
                    var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                    _fileNameFilter = new Regex($"[{Regex.Escape(invalidChars)}]");
                }
                return _fileNameFilter;
            }
        }

        /// <summary>
        /// Returns fileName with each invalid character removed, e.g. on Windows "re|port.txt"
        /// becomes "report.txt". Null or empty input, and any input whose filtering throws (the
        /// error is logged), comes back unchanged.
        /// </summary>
        public static string ValidateFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    return FileNameFilter.Replace(fileName, string.Empty);
                }
                catch (Exception)
                {
                    Logger.WriteLineError("Failed to validate file path:{0}", fileName);
                }
            }
            return fileName;
        }

        /// <summary>
        /// sleepSize is in mebibytes and sleepIntervalInMs in milliseconds; the values are shared
        /// by every later CopyFile call, including those made by moves and folder copies.
        /// </summary>
        public static void SetSleepParameter(double sleepSize, int sleepIntervalInMs)
        {
            _sleepSize = sleepSize;
            _sleepIntervalInMs = sleepIntervalInMs;
        }

        /// <summary>
        /// Streams source to dest in chunks of up to the rented buffer's length, creating or
        /// truncating dest (FileMode.Create) with write-through, then gives dest the source's
        /// creation, write and access times.
        /// </summary>
        public static void CopyFile(string source, string dest, int bufferSize, FileShare fileShare = FileShare.Read)
        {
            AlsarenFileInfo scrInfo = new AlsarenFileInfo(source);
            // The times are read before the source is opened, since reading it can change its
            // access time.
            DateTime ct = scrInfo.CreationTimeUtc;
            DateTime at = scrInfo.LastAccessTimeUtc;
            DateTime wt = scrInfo.LastWriteTimeUtc;

            using (AlsarenFileStream vIs = new AlsarenFileStream(source, FileMode.Open, FileAccess.Read,
                fileShare, DefaultBufferSize, FileOptions.None))
            {
                using (AlsarenFileStream vOs = new AlsarenFileStream(dest, FileMode.Create, FileAccess.ReadWrite,
                    FileShare.ReadWrite, bufferSize, FileOptions.WriteThrough))
                {
                    int read;
                    byte[] buffer = ArrayCache.Byte.Rent(bufferSize);
                    long length = 0;
                    while ((read = vIs.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        vOs.Write(buffer, 0, read);

                        length += read;
                        // With sleepSize 2 the threshold is 2 × 1,048,576 = 2,097,152 bytes, so
                        // with 65,536-byte reads the thread sleeps after every 32 reads and the
                        // counter restarts from zero.
                        if (length >= _sleepSize * Mb && _sleepIntervalInMs > 0)
                        {
                            System.Threading.Thread.Sleep(_sleepIntervalInMs);
                            length = 0;
                        }
                    }
                    ArrayCache.Byte.Return(buffer);
                }
            }

            // Times are set only after both streams are disposed, since writing and closing dest
            // would otherwise update its write time again.
            AlsarenFile.SetCreationTimeUtc(dest, ct, false);
            AlsarenFile.SetLastWriteTimeUtc(dest, wt, false);
            AlsarenFile.SetLastAccessTimeUtc(dest, at, false);
        }

        /// <summary>
        /// Same copy as above with a fixed FileShare.Read on the source and a callback that can
        /// stop it: it receives -1 after each chunk, the bytes counted since the last reset at each
        /// throttle point, and the remainder at the end. A true return sets isCanceled and ends the
        /// loop, leaving a partial dest that still gets the source timestamps.
        /// </summary>
        public static void CopyFile<T>(string source, string dest, int bufferSize, T item, Func<T, long, bool> callbackFunc, out bool isCanceled) 
            where T : class
        {
            isCanceled = false;
            AlsarenFileInfo scrInfo = new AlsarenFileInfo(source);
            DateTime ct = scrInfo.CreationTimeUtc;
            DateTime at = scrInfo.LastAccessTimeUtc;
            DateTime wt = scrInfo.LastWriteTimeUtc;

            using (AlsarenFileStream vIs = new AlsarenFileStream(source, FileMode.Open, FileAccess.Read,
                FileShare.Read, DefaultBufferSize, FileOptions.None))
            {
                using (AlsarenFileStream vOs = new AlsarenFileStream(dest, FileMode.Create, FileAccess.ReadWrite,
                    FileShare.ReadWrite, bufferSize, FileOptions.WriteThrough))
                {
                    int read;
                    var buffer = ArrayCache.Byte.Rent(bufferSize);
                    Int64 length = 0;

                    while ((read = vIs.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        vOs.Write(buffer, 0, read);
                        if (callbackFunc != null)
                        {
                            isCanceled = callbackFunc(item, -1);
                            if (isCanceled)
                            {
                                break;
                            }
                        }
                        length += read;
                        if (length >= _sleepSize * Mb && _sleepIntervalInMs > 0)
                        {
                            System.Threading.Thread.Sleep(_sleepIntervalInMs);
                            if (callbackFunc != null)
                            {
                                isCanceled = callbackFunc(item, length);
                                if (isCanceled)
                                {
                                    break;
                                }
                            }
                            length = 0;
                        }
                    }
                    // The final report is skipped after a cancel; its length is only the bytes
                    // since the last throttle reset, not the file total.
                    if (callbackFunc != null && !isCanceled)
                    {
                        isCanceled = callbackFunc(item, length);
                    }
                    ArrayCache.Byte.Return(buffer);
                }
            }

            AlsarenFile.SetCreationTimeUtc(dest, ct, false);
            AlsarenFile.SetLastWriteTimeUtc(dest, wt, false);
            AlsarenFile.SetLastAccessTimeUtc(dest, at, false);
        }

        public static void CopyFileRaw(string source, string dest)
        {
            AlsarenFileInfo scrInfo = new AlsarenFileInfo(source);
            DateTime ct = scrInfo.CreationTimeUtc;
            DateTime at = scrInfo.LastAccessTimeUtc;
            DateTime wt = scrInfo.LastWriteTimeUtc;
            // The platform copy is used for the data, overwriting dest, and the timestamps are
            // then restored through AlsarenFile.
            File.Copy(source, dest, true);

            AlsarenFile.SetCreationTimeUtc(dest, ct, false);
            AlsarenFile.SetLastWriteTimeUtc(dest, wt, false);
            AlsarenFile.SetLastAccessTimeUtc(dest, at, false);
        }

        /// <summary>
        /// Uses the 64 KiB buffer and lets other readers share the source.
        /// </summary>
        public static void CopyFile(string source, string dest)
        {
            CopyFile(source, dest, BufferSize, FileShare.Read);
        }

        public static void CopyFolder(string source, string dest)
        {
            CopyFolder(new AlsarenDirectoryInfo(source), new AlsarenDirectoryInfo(dest));
        }

        /// <summary>
        /// Recursively copies every file and subfolder, replacing same-named files in dest; throws
        /// IOException if source is missing.
        /// </summary>
        public static void CopyFolder(AlsarenDirectoryInfo source, AlsarenDirectoryInfo dest)
        {
            if (!source.Exists)
            {
                throw new IOException(string.Format("Src {0} does not exist", source.FullName));
            }

            bool isNeedToUpdatePathTime = false;

            if (!dest.Exists)
            {
                dest.Create();

                isNeedToUpdatePathTime = true;
            }

            foreach (var file in source.GetFiles("*", SearchOption.TopDirectoryOnly))
            {
                CopyFile(file.FullName, Path.Combine(dest.FullName, file.Name), BufferSize, FileShare.Read);
            }

            foreach (var directory in source.GetDirectories("*", SearchOption.TopDirectoryOnly))
            {
                CopyFolder(directory, new AlsarenDirectoryInfo(Path.Combine(dest.FullName, directory.Name)));
            }

            // Folder times are copied only when this call created dest, and only after its
            // contents are in place, since adding entries would change the new folder's times
            // again.
            if (isNeedToUpdatePathTime)
            {
                dest.LastAccessTimeUtc = source.LastAccessTimeUtc;
                dest.LastWriteTimeUtc = source.LastWriteTimeUtc;
                dest.CreationTimeUtc = source.CreationTimeUtc;
            }
        }

        public static void DeleteFolder(string folder)
        {
            DeleteFolder(new AlsarenDirectoryInfo(folder));
        }

        /// <summary>
        /// Empties the folder depth-first so the final non-recursive Delete finds it empty; throws
        /// IOException if it does not exist.
        /// </summary>
        public static void DeleteFolder(AlsarenDirectoryInfo folder)
        {
            if (!folder.Exists)
            {
                throw new IOException(string.Format("Src {0} does not exist", folder.FullName));
            }

            foreach (var file in folder.GetFiles("*", SearchOption.TopDirectoryOnly))
            {
                file.Delete();
            }

            foreach (var dir in folder.GetDirectories("*", SearchOption.TopDirectoryOnly))
            {
                DeleteFolder(dir);
            }
            folder.Delete(false);
        }

        /// <summary>
        /// Creates dest's folder first. When both paths share a root (compared ignoring case) the
        /// file goes through AlsarenFile.Move, after deleting an existing dest if isOverwrite.
        /// Otherwise it is copied, and the source is deleted only if the copy's length equals the
        /// source's; a mismatch throws and leaves both files.
        /// </summary>
        public static void MoveFile(string source, string dest, int bufferSize, bool isOverwrite = false)
        {
            string pathRoot1 = Path.GetPathRoot(source);
            string pathRoot2 = Path.GetPathRoot(dest);
            AlsarenDirectory.CreateDirectory(Path.GetDirectoryName(dest));
            if (string.Compare(pathRoot1, pathRoot2, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (isOverwrite && AlsarenFile.Exists(dest))
                {
                    AlsarenFile.Delete(dest);
                }
                AlsarenFile.Move(source, dest);
            }
            else
            {
                // Across roots an existing dest without isOverwrite throws before any data is
                // copied.
                if (!isOverwrite && AlsarenFile.Exists(dest))
                {
                    throw new IOException(string.Format("Dest {0} already exists", dest));
                }
                CopyFile(source, dest, bufferSize, FileShare.Read);
                if (AlsarenFile.Exists(dest))
                {
                    AlsarenFileInfo src = new AlsarenFileInfo(source);
                    AlsarenFileInfo dst = new AlsarenFileInfo(dest);
                    if (src.Length == dst.Length)
                    {
                        // Clearing attributes first lets a read-only source be deleted.
                        AlsarenFile.SetAttributes(source, FileAttributes.Normal);
                        AlsarenFile.Delete(source);
                    }
                    else
                    {
                        throw new IOException("dest file size is not match source file size.");
                    }
                }
            }
        }

        public static void MoveFile(string source, string dest, bool isOverwrite = false)
        {
            MoveFile(source, dest, BufferSize, isOverwrite);
        }

        public static void MoveFolder(string source, string dest, bool isOverwrite = false)
        {
            MoveFolder(new AlsarenDirectoryInfo(source), new AlsarenDirectoryInfo(dest), isOverwrite);
        }

        /// <summary>
        /// Same root: files are moved one by one, honouring isOverwrite. Different roots:
        /// CopyFolder then DeleteFolder, where isOverwrite is not consulted and CopyFolder replaces
        /// same-named files.
        /// </summary>
        public static void MoveFolder(AlsarenDirectoryInfo source, AlsarenDirectoryInfo dest, bool isOverwrite = false)
        {
            if (!source.Exists)
            {
                throw new IOException(string.Format("Src {0} does not exist", source.FullName));
            }

            if (string.Compare(source.Root.FullName, dest.Root.FullName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                DoMoveFolder(source, dest, isOverwrite);
            }
            else
            {
                CopyFolder(source, dest);
                DeleteFolder(source);
            }
        }

        /// <summary>
        /// Moves top-level files, recurses into subfolders, then deletes the emptied source folder
        /// without recursion.
        /// </summary>
        private static void DoMoveFolder(AlsarenDirectoryInfo source, AlsarenDirectoryInfo dest, bool isOverwrite)
        {
            if (!dest.Exists)
            {
                dest.Create();
            }

            foreach (var file in source.GetFiles("*", SearchOption.TopDirectoryOnly))
            {
                MoveFile(file.FullName, Path.Combine(dest.FullName, file.Name), BufferSize, isOverwrite);
            }

            foreach (var directory in source.GetDirectories("*", SearchOption.TopDirectoryOnly))
            {
                DoMoveFolder(directory, new AlsarenDirectoryInfo(Path.Combine(dest.FullName, directory.Name)), isOverwrite);
            }

            source.Delete(false);
        }

        /// <summary>
        /// Compares only existence and length, not content: two different 10-byte files give true,
        /// and a missing file gives false.
        /// </summary>
        public static bool IsSameFile(string sourceFilePath, string targetFilePath)
        {
            FileInfo sourceFileInfo = new FileInfo(sourceFilePath);
            FileInfo targetFileInfo = new FileInfo(targetFilePath);
            return sourceFileInfo.Exists && targetFileInfo.Exists && targetFileInfo.Length == sourceFileInfo.Length;
        }

        #region IO port route

        /// <summary>
        /// Runs before first use of AlsarenIO, so a default provider is in place even if Initialize
        /// is never called.
        /// </summary>
        static AlsarenIO()
        {
            Initialize(AlsarenIOProvider.Instance);
        }

        /// <summary>
        /// The previous provider is disposed. The new one is shared by AlsarenFile and
        /// AlsarenDirectory, so all three route through it.
        /// </summary>
        public static void Initialize(IAlsarenIOProvider ioProvider)
        {
            if (ioProvider == null)
            {
                throw new ArgumentNullException("ioProvider");
            }

            if (_ioProvider != null)
            {
                _ioProvider.Dispose();
            }
            _ioProvider = ioProvider;
            AlsarenFile.Initialize(ioProvider);
            AlsarenDirectory.Initialize(ioProvider);
        }

        /// <summary>
        /// Disposes the current provider without installing another.
        /// </summary>
        public static void UnInitialize()
        {
            if (_ioProvider != null)
            {
                _ioProvider.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// True when the last character is value; an empty string gives false, and a null string
        /// throws NullReferenceException on Length.
        /// </summary>
        internal static bool EndsWith(this string str, char value)
        {
            int length = str.Length;
            return length != 0 && str[length - 1] == value;
        }

        /// <summary>
        /// Sums file lengths in d and, unless isTopSearchOnly, in all subfolders at every depth; a
        /// missing folder gives 0.
        /// </summary>
        public static long GetDirectorySize(AlsarenDirectoryInfo d, bool isTopSearchOnly = false)
        {
            long size = 0;
            try
            {
                if (d.Exists)
                {
                    foreach (var file in d.GetFiles("*", SearchOption.TopDirectoryOnly))
                    {
                        // A file whose length cannot be read is logged and skipped, so the total
                        // just omits it.
                        try
                        {
                            size += file.Length;
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Fail to get file:{0} length, error:{1}.", file.Name, ex);
                        }
                    }

                    if (isTopSearchOnly)
                    {
                        return size;
                    }

                    foreach (var subDir in d.GetDirectories("*", SearchOption.TopDirectoryOnly))
                    {
                        // The recursive call uses the default isTopSearchOnly of false, so every
                        // deeper level is counted.
                        size += GetDirectorySize(subDir);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and the size summed so far is returned.
                Logger.WriteLineError("GetDirSize error:{0}.", ex);
            }

            return size;
        }
    }
}
