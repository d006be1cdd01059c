/*
 * Provides static file operations that forward to a swappable IAlsarenIOProvider, which the static
 * constructor installs from AlsarenIOProvider.Instance. Every stream is opened through
 * NewFileStream, and each public opener fixes the mode, access and sharing for its read or write
 * pattern. The read helpers build on OpenRead: ReadAllBytes sizes its buffer from the provider's
 * file length, ReadAllText and ReadAllLines decode through StreamReader, and ReadLastLinesText
 * scans backwards from the end for newline sequences. AlsarenFileInfo and AlsarenFileSystemEntry
 * call back into this class for file operations, timestamps and length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Alsaren.Infrastructure;

namespace System.IO
{
    /// <summary>
    /// 模仿<see cref="FileInfo"/>的文件操作类。
    /// 不同点：
    ///     1. 检测路径不合法时不抛<see cref="ArgumentException"/>；
    ///     2. 屏蔽读写为0字节的文件不抛异常。
    /// </summary>
    [DebuggerDisplay("FullName = {FullName}")]
    public static class AlsarenFile
    {
        #region Field

        /// <summary>
        /// Shared by every method here. It is set by the static constructor and can be replaced
        /// through Initialize.
        /// </summary>
        private static IAlsarenIOProvider _ioProvider;

        #endregion

        #region Ctor

        /// <summary>
        /// Runs before first use so _ioProvider is set before any method can reach it.
        /// </summary>
        static AlsarenFile()
        {
            Initialize(AlsarenIOProvider.Instance);
        }

        /// <summary>
        /// Swaps the provider for all later calls on this class; AlsarenDirectory holds its own
        /// provider and must be swapped separately.
        /// </summary>
        internal static void Initialize(IAlsarenIOProvider ioProvider)
        {
            _ioProvider = ioProvider;
        }

        #endregion

        #region Method


        #region State

        public static bool Exists(string path)
        {
            return _ioProvider.FileExists(path);
        }

        #endregion

        #region Read

        public static Stream OpenRead(string path)
        {
            // Opens an existing file read-only and lets other openers read it but not write to it.
            return NewFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// The single entry point to the provider for streams. The defaults are a 4096-byte buffer
        /// and no file options.
        /// </summary>
        internal static Stream NewFileStream(string path, FileMode mode, FileAccess access, FileShare share = FileShare.Read, int bufferSize = 4096,
            FileOptions options = FileOptions.None)
        {
            return _ioProvider.NewFileStream(path, mode, access, share, bufferSize, options);
        }

        public static string ReadAllText(string path, Encoding encoding = null)
        {
            // The reader owns the stream and disposes it when the method ends. Because byte-order
            // mark detection is on, a BOM in the file overrides the given encoding, which defaults
            // to UTF-8.
            var buffer = OpenRead(path);
            using StreamReader sr = new StreamReader(buffer, encoding ?? Encoding.UTF8, true);
            return sr.ReadToEnd();
        }

        public static byte[] ReadAllBytes(string path)
        {
            // The length comes from the provider through AlsarenFileInfo, not from the opened
            // stream.
            var fileInfo = new AlsarenFileInfo(path);
            byte[] result;
            using (Stream stream = OpenRead(fileInfo.FullName))
            {
                var offset = 0;
                var fileLength = fileInfo.Length;
                // A file over int.MaxValue bytes cannot fit in one array, so it is refused with an
                // IOException.
                if (fileLength > 2147483647L)
                    throw new IOException("IO.IO_FileTooLong2GB");
                var remaining = (int)fileLength;
                result = new byte[remaining];
                // Read may return fewer bytes than asked, so the loop keeps filling the remaining
                // space. For example, a 10000-byte file read in chunks of 4096, 4096 and 1808 ends
                // with remaining at zero. An empty file skips the loop and returns an empty array.
                while (remaining > 0)
                {
                    var num = stream.Read(result, offset, remaining);
                    // A zero-byte read before the buffer is full means the stream ended short of
                    // the reported length, which throws EndOfStreamException.
                    if (num == 0)
                        throw new EndOfStreamException("IO.EOF_ReadBeyondEOF");
                    offset += num;
                    remaining -= num;
                }
            }

            return result;
        }

        public static string[] ReadAllLines(string path, Encoding encoding = null)
        {
            var result = new List<string>();
            // Uses the same opening and encoding rules as ReadAllText. ReadLine splits on \n, \r
            // or \r\n and drops the terminators, so an empty file gives an empty array.
            using (var stream = OpenRead(path))
            using (var reader = new StreamReader(stream, encoding ?? Encoding.UTF8, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    result.Add(line);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 读取最后多行文本
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="lastLineCount">返回的最后行数</param>
        /// <param name="encoding">文件编码</param>
        /// <param name="newline">换行符</param>
        /// <returns>返回指定行数的字符串。如果读取失败，则返回空内容。</returns>
        public static string ReadLastLinesText(string path, int lastLineCount, Encoding encoding = null, string newline = null)
        {
            string contents = string.Empty;
            try
            {
                // Defaults are the platform newline and UTF-8, and a negative count is clamped to
                // zero.
                newline = newline ?? Environment.NewLine;
                lastLineCount = Math.Max(0, lastLineCount);
                encoding = encoding ?? Encoding.UTF8;
                // The step size is the byte width of a single line feed, which is 1 in UTF-8, so
                // the scan moves back one unit at a time. nextLineBytes doubles as the read buffer
                // and is sized to the whole newline sequence.
                var newLineByteCount = encoding.GetByteCount("\n");
                byte[] nextLineBytes = encoding.GetBytes(newline);
                using (var stream = OpenRead(path))
                {
                    // 计算最多有多少行
                    var maxLineCount = stream.Length / newLineByteCount;
                    byte[] lastLineBytes;
                    long counterLength = newLineByteCount;
                    // Worked example with UTF-8, newline \r\n, the 4-byte file a\r\nb and
                    // lastLineCount 1. Offsets 1 and 2 from the end are not counted, because the
                    // counter must exceed the newline length. Offset 3 reads \r\n and counts one
                    // line. The stream is then left just after those two bytes, at position 3, so
                    // the result is b.
                    long preLines = 0;
                    // 当计数的字节个数小于文件字节个数，并且检测的行数小于指定的行数，则需要继续回溯
                    // 因此，只能使用 ReadLastLinesText("sample.txt",10000)，不要用超出行数的数据指定读取，这样会导致读取所有行的文件内容
                    while (counterLength <= stream.Length && preLines < lastLineCount)
                    {
                        // 从结束位置往前回溯指定的字节个数
                        stream.Seek(-counterLength, SeekOrigin.End);
                        // 读取回溯的字符，保存到nextLineBytes中
                        stream.Read(nextLineBytes, 0, nextLineBytes.Length);
                        // 判断nextLineBytes是不是换行符，是则计数+1，不是则不增加。直到达到进行的行数
                        if (counterLength > nextLineBytes.Length && encoding.GetString(nextLineBytes) == newline)
                            preLines++;
                        // 记数曾加一个字符
                        counterLength += newLineByteCount;
                    }
                    // If fewer newlines than requested were found, the stream rewinds and the
                    // whole file is returned. Otherwise reading starts just after the last newline
                    // found, where the final Read left the position.
                    if (preLines < lastLineCount)
                        stream.Seek(0, SeekOrigin.Begin);
                    // 从读取文件最后个字节开始到倒数第lastLineCount行数字符总个数
                    lastLineBytes = new byte[stream.Length - stream.Position];
                    // 读取这些字符
                    stream.Read(lastLineBytes, 0, lastLineBytes.Length);
                    // 显示这些字符
                    contents = encoding.GetString(lastLineBytes);
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the try is logged and turned into an empty string, so
                // callers never see it thrown.
                contents = string.Empty;
                Logger.WriteLineError("Failed to read last lines text from:{0}.ex:{1}",path, ex);
            }

            return contents;
        }

        #endregion

        #region Write

        public static Stream OpenWrite(string path)
        {
            // OpenOrCreate does not truncate, so writing fewer bytes than an existing file holds
            // leaves its old tail in place. FileShare.None blocks other opens while the stream is
            // held.
            return NewFileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
        }

        public static Stream Create(string path, int bufferSize = 4096, FileOptions options = FileOptions.None)
        {
            // FileMode.Create truncates an existing file to zero length. The stream can be read as
            // well as written, and no other open is allowed while it is held.
            return NewFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, bufferSize, options);
        }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public static void SetAttributes(string path, FileAttributes fileAttributes)
        {
            _ioProvider.SetAttributes(path, fileAttributes);
        }

        public static void Copy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            // Overwrite is off by default, and the provider decides what happens when the
            // destination exists.
            _ioProvider.CopyFile(sourceFileName, destFileName, overwrite);
        }

        public static void WriteAllText(string path, string contents)
        {
            _ioProvider.WriteAllText(path, contents);
        }

        public static void WriteAllBytes(string path, byte[] contents)
        {
            _ioProvider.WriteAllBytes(path, contents);
        }

        public static void Encrypt(string path)
        {
            _ioProvider.Encrypt(path);
        }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public static void Move(string source,string dest)
        {
            _ioProvider.MoveFile(source, dest);
        }

        [SuppressMessage("Usage", "CA2211:非常量字段应当不可见", Justification = "<挂起>")]
        public static void Delete(string path)
        {
            _ioProvider.DeleteFile(path);
        }

        #endregion

        #region File Time

        public static DateTime GetCreationTimeUtc(string path)
        {
            return _ioProvider.GetCreationTimeUtc(path);
        }

        /// <summary>
        /// isDirectory is passed through to the provider. AlsarenFileSystemEntry sets it from
        /// whether the entry is an AlsarenDirectoryInfo.
        /// </summary>
        public static void SetCreationTimeUtc(string path, DateTime creationTimeUtc, bool isDirectory = false)
        {
            _ioProvider.SetCreationTimeUtc(path, creationTimeUtc, isDirectory);
        }

        public static DateTime GetLastWriteTimeUtc(string path)
        {
            return _ioProvider.GetLastWriteTimeUtc(path);
        }

        public static void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc, bool isDirectory = false)
        {
            _ioProvider.SetLastWriteTimeUtc(path, lastWriteTimeUtc, isDirectory);
        }

        public static DateTime GetLastAccessTimeUtc(string path)
        {
            return _ioProvider.GetLastAccessTimeUtc(path);
        }

        public static void SetLastAccessTimeUtc(string path, DateTime lastAccessTimeUtc, bool isDirectory = false)
        {
            _ioProvider.SetLastAccessTimeUtc(path, lastAccessTimeUtc, isDirectory);
        }

        #endregion


        /// <summary>
        /// Used by AlsarenFileInfo.Length so that the length comes from the provider and not from
        /// the file system directly.
        /// </summary>
        internal static long GetFileLength(string fullPath)
        {
            return _ioProvider.GetFileLength(fullPath);
        }

        #endregion
    }
}
