/*
 * Declares three I/O abstractions inside the System.IO namespace, so any file importing System.IO
 * sees them: a stream that reads and writes through raw pointers, a disposable provider of file
 * and directory operations, and a view of one file-system entry. Their parameter names and
 * defaults mirror the framework's File, Directory and FileStream members.
 */
using System;

namespace System.IO
{
	public interface INativeStream
	{
		/// <summary>
		/// The buffer is an IntPtr rather than an array, so the memory behind it must stay valid
		/// and unmoved, and must be large enough for count, for the whole call.
		/// </summary>
		void Write(IntPtr buffer, int count);
		Int32 Read(IntPtr buffer, Int32 count);
	}

	public interface IAlsarenIOProvider : IDisposable
	{
		System.Boolean FileExists(System.String path);
		System.Boolean DirectoryExists(System.String path);
		/// <summary>
		/// Only path, mode and access are required; the defaults, FileShare.Read, a 4096 buffer and
		/// FileOptions.None, match FileStream's.
		/// </summary>
		Stream NewFileStream(
		   System.String path,
		   FileMode mode,
		   FileAccess access,
		   FileShare share = FileShare.Read,
		   System.Int32 bufferSize = 4096,
		   FileOptions options = FileOptions.None
		   );

		/// <summary>
		/// The defaults "*" and TopDirectoryOnly list every entry directly inside path without
		/// descending into subdirectories; the other five listing methods share these defaults.
		/// </summary>
		System.String[] GetFiles(System.String path, System.String searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
		System.String[] GetFileSystemEntries(System.String path, System.String searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
		System.Collections.Generic.IEnumerable<System.String> EnumerateFiles(System.String path, System.String searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
		System.Collections.Generic.IEnumerable<System.String> EnumerateFileSystemEntries(System.String path, System.String searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
		System.String[] GetDirectories(System.String path, System.String searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
		System.Collections.Generic.IEnumerable<System.String> EnumerateDirectories(System.String path, System.String searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);

		System.Int64 GetFileLength(System.String fullPath);

		/// <summary>
		/// Each time setter takes isDirectory to choose between file and directory handling, while
		/// the matching getters take only the path.
		/// </summary>
		void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc, bool isDirectory);
		DateTime GetLastWriteTimeUtc(string path);

		void SetCreationTimeUtc(string path, DateTime creationTimeUtc, bool isDirectory);
		DateTime GetCreationTimeUtc(string path);

		DateTime GetLastAccessTimeUtc(string path);
		void SetLastAccessTimeUtc(string path, DateTime lastAccessTimeUtc, bool isDirectory);

		void MoveDirectory(String sourceDirName, String destDirName);
		/// <summary>
		/// recursive defaults to false.
		/// </summary>
		void DeleteDirectory(String path, bool recursive = false);

		void SetAttributes(string path, System.IO.FileAttributes fileAttributes);

		void CopyFile(String sourceFileName, String destFileName, System.Boolean overwrite = false);

		void WriteAllText(String path, String contents);

		void WriteAllBytes(String path, Byte[] bytes);

		void Encrypt(System.String path);

		void MoveFile(System.String source, System.String dest);

		void DeleteFile(System.String path);

		void CreateDirectory(System.String path);
	}

	/// <summary>
	/// Only LastWriteTimeUtc and CreationTimeUtc are settable; Name, FullName and Exists are
	/// read-only.
	/// </summary>
	public interface IAlsarenFileSystemEntry
	{
		string Name { get; }

		string FullName { get; }

		bool Exists { get; }

		DateTime LastWriteTimeUtc { get; set; }

		DateTime CreationTimeUtc { get; set; }
	}
}
