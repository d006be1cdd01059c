/*
 * Stores a fixed number of image blobs plus one basic-data blob in one seekable stream: a header,
 * a fixed-size index table, then data appended at the end. Creating writes the header and a zeroed
 * table, and opening checks the header and loads the table back. Inserts append bytes and update
 * the in-memory index, and reads seek to a recorded position, so every stream access takes one
 * lock because they all share the stream position. The table goes back to disk only in Dispose, so
 * data inserted into a file is not indexed there until the instance is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Log;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Display
{
	/// <summary>
	/// Index entry for one stored blob; a Size of zero means the slot holds nothing yet.
	/// </summary>
	internal class CacheData
	{
		public long Position { get; set; }
		public int Size { get; set; }
		/// <summary>
		/// Serialized width of one entry: an 8-byte position followed by a 4-byte size, matching
		/// WriteCacheDatas.
		/// </summary>
		public const int RawSize = 12;

		public CacheData(long position, int size)
		{
			Position = position;
			Size = size;
		}
	}

	internal class ImageCache : IDisposable
	{
		private const string HeadTag = "VINNOIMGCACHE";
		private const int Version = 2;

		/// <summary>
		/// Offset just after the header where the index table begins; Dispose overwrites the table
		/// here in place, which fits because the table's length depends only on the fixed entry
		/// counts.
		/// </summary>
		private readonly long _indexStartPosition;

		private readonly CacheData[] _imageDataIndexes;
		private readonly CacheData _basicDataIndex;
		private readonly Stream _stream;
		private readonly int _imageCount;
		private readonly object _insertLocker = new object();
		private bool _disposed;

		public int ImageCount => GetImageCount();

		public byte[] BasicData => GetBasicData();

		/// <summary>
		/// Create mode writes a header and zeroed entries for imageCount slots. Open mode ignores
		/// imageCount, reads it from the file, and disposes the stream before throwing on a wrong
		/// tag, a wrong version, a zero count or missing basic data.
		/// </summary>
		private ImageCache(string cacheFile, int imageCount, CacheFileMode fileMode)
		{
			if (fileMode == CacheFileMode.Create)
			{
				_imageCount = imageCount;
				_imageDataIndexes = new CacheData[_imageCount];
				_basicDataIndex = new CacheData(0, 0);
				for (int i = 0; i < _imageCount; i++)
				{
					_imageDataIndexes[i] = new CacheData(0, 0);
				}

				_stream = new FileStream(cacheFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
				WriteString(HeadTag);
				WriteInt(Version);
				WriteInt(_imageCount);

				_indexStartPosition = _stream.Position;
				WriteCacheDatas(new[] {_basicDataIndex});
				WriteCacheDatas(_imageDataIndexes);
			}
			else
			{
				_stream = new FileStream(cacheFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				// read header;
				var headerTag = ReadString();
				if (headerTag != HeadTag)
				{
					_stream.Dispose();
					throw new InvalidDataException("Error header of cache data.");
				}

				// read version;
				var version = ReadInt();
				if (version != Version)
				{
					_stream.Dispose();
					throw new InvalidDataException("Error version of cache data.");
				}

				// read image count;
				_imageCount = ReadInt();
				if (_imageCount == 0)
				{
					_stream.Dispose();
					throw new InvalidDataException("Image count is zero.");
				}

				_indexStartPosition = _stream.Position;
				_basicDataIndex = ReadCacheDatas()[0];
				// The image table's length comes from its own count prefix, not from the header's
				// image count.
				_imageDataIndexes = ReadCacheDatas();
				if (GetBasicData() == null)
				{
					_stream.Dispose();
					throw new InvalidDataException("Image count is zero.");
				}
			}
		}

		/// <summary>
		/// Lays out the same header and zeroed table as create mode, but in a MemoryStream.
		/// </summary>
		private ImageCache(int imageCount)
		{
			_imageCount = imageCount;
			_imageDataIndexes = new CacheData[_imageCount];
			_basicDataIndex = new CacheData(0, 0);
			for (int i = 0; i < _imageCount; i++)
			{
				_imageDataIndexes[i] = new CacheData(0, 0);
			}

			_stream = new MemoryStream();
			WriteString(HeadTag);
			WriteInt(Version);
			WriteInt(_imageCount);

			_indexStartPosition = _stream.Position;
			WriteCacheDatas(new[] { _basicDataIndex });
			WriteCacheDatas(_imageDataIndexes);
		}

		public static ImageCache CreateCache(string cacheFile, int imageCount)
		{
			return new ImageCache(cacheFile, imageCount, CacheFileMode.Create);
		}

		public static ImageCache OpenCache(string cacheFile)
		{
			return new ImageCache(cacheFile, 0, CacheFileMode.Open);
		}
		
		/// <summary>
		/// The length prefix counts UTF-16 bytes, twice the characters: a 5-character string gets a
		/// prefix of 10.
		/// </summary>
		private void WriteString(string value)
		{
			var bytes = Encoding.Unicode.GetBytes(value);
			WriteInt(bytes.Length);
			_stream.Write(bytes, 0, bytes.Length);
		}

		private string ReadString()
		{
			var length = ReadInt();
			var bytes = new byte[length];
			_stream.Read(bytes, 0, length);
			return Encoding.Unicode.GetString(bytes, 0, length);
		}

		private void WriteInt(int value)
		{
			var bytes = BitConverter.GetBytes(value);
			_stream.Write(bytes, 0, 4);
		}

		private int ReadInt()
		{
			var bytes = new byte[4];
			_stream.Read(bytes, 0, 4);
			return BitConverter.ToInt32(bytes, 0);
		}

		private void WriteLong(long value)
		{
			var bytes = BitConverter.GetBytes(value);
			_stream.Write(bytes, 0, 8);
		}

		private long ReadLong()
		{
			var bytes = new byte[8];
			_stream.Read(bytes, 0, 8);
			return BitConverter.ToInt64(bytes, 0);
		}

		private void WriteBytes(byte[] bytes)
		{
			_stream.Write(bytes, 0, bytes.Length);
		}

		private byte[] ReadBytes(int size)
		{
			var bytes = new byte[size];
			_stream.Read(bytes, 0, size);
			return bytes;
		}

		/// <summary>
		/// Each list is a 4-byte count plus 12 bytes per entry; one basic entry and 3 images take
		/// 16 + 40 = 56 bytes.
		/// </summary>
		private void WriteCacheDatas(CacheData[] cacheDatas)
		{
			WriteInt(cacheDatas.Length);
			foreach (var cacheData in cacheDatas)
			{
				WriteLong(cacheData.Position);
				WriteInt(cacheData.Size);
			}
		}

		private CacheData[] ReadCacheDatas()
		{
			var cacheDatas = new List<CacheData>();
			var length = ReadInt();
			for (int i = 0; i < length; i++)
			{
				var position = ReadLong();
				var size = ReadInt();
				cacheDatas.Add(new CacheData(position, size));
			}
			return cacheDatas.ToArray();
		}

		/// <summary>
		/// Appends at the stream end and records Size as length plus 4, which GetImageData
		/// subtracts back: 100 bytes give Size 104. An empty array still yields Size 4, so the slot
		/// counts as filled. Inserting the same index again appends a new copy and points the index
		/// at it.
		/// </summary>
		public void InsertImageData(int index, byte[] imageData)
		{
			lock(_insertLocker)
			{
				_stream.Position = _stream.Length;
				var position = _stream.Position;
				var size = imageData.Length + 4;
				WriteBytes(imageData);
				_imageDataIndexes[index].Position = position;
				_imageDataIndexes[index].Size = size;
			}
		}

		/// <summary>
		/// Only the first non-empty insert is stored; an empty array leaves Size at zero, so a
		/// later call can still write.
		/// </summary>
		public void InsertBasicData(byte[] basicData)
		{
			lock (_insertLocker)
			{
				if (_basicDataIndex.Size != 0)
				{
					return;
				}

				_stream.Position = _stream.Length;
				var position = _stream.Position;
				var size = basicData.Length;
				WriteBytes(basicData);
				_basicDataIndex.Position = position;
				_basicDataIndex.Size = size;
			}
		}

		private int GetImageCount() {
			return _imageCount;
		}

		/// <summary>
		/// Returns null while nothing is stored; otherwise it seeks and reads Size bytes.
		/// </summary>
		private byte[] GetBasicData()
		{
			lock (_insertLocker)
			{
				if (_basicDataIndex.Size == 0)
				{
					return null;
				}

				_stream.Position = _basicDataIndex.Position;
				return ReadBytes(_basicDataIndex.Size);
			}
		}

		/// <summary>
		/// Checks the half-open range from startIndex: startIndex 2 with count 3 checks slots 2, 3
		/// and 4. Any index outside the table throws.
		/// </summary>
		public int[] GetEmptyImageIndexes(int startIndex, int count)
		{
			lock (_insertLocker)
			{
				var indexes = new List<int>();
				for (var i = startIndex; i < startIndex + count; i++)
				{
					if (_imageDataIndexes[i].Size == 0)
					{
						indexes.Add(i);
					}
				}

				return indexes.ToArray();

			}
		}

		public int[] GetEmptyImageIndexes(IEnumerable<int> indexes)
		{
			lock (_insertLocker)
			{
				var emptyIndexes = new List<int>();
				foreach (var index in indexes)
				{
					if (_imageDataIndexes[index].Size == 0)
					{
						emptyIndexes.Add(index);
					}
				}

				return emptyIndexes.ToArray();
			}
		}

		/// <summary>
		/// Returns null for an index outside the table, an empty slot, or any exception while
		/// reading, which is swallowed.
		/// </summary>
		public byte[] GetImageData(int index)
		{
			lock (_insertLocker)
			{
				try
				{
					if (index > _imageDataIndexes.Length - 1 || index < 0)
					{
						return null;
					}
					if (_imageDataIndexes[index].Size == 0)
					{
						return null;
					}
					var cacheData = _imageDataIndexes[index];
					_stream.Position = cacheData.Position;
					return ReadBytes(cacheData.Size - 4);
				}
				catch
				{
				}
				return null;
			}
		}

		/// <summary>
		/// A writable stream gets both index lists rewritten at _indexStartPosition. Errors are
		/// logged, not thrown, and the instance is marked disposed either way.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				try
				{
					lock (_insertLocker)
					{
						if (_stream.CanWrite)
						{
							_stream.Position = _indexStartPosition;
							WriteCacheDatas(new[] { _basicDataIndex });
							WriteCacheDatas(_imageDataIndexes);
						}

						_stream.Dispose();
					}
				}
				catch (Exception exception)
				{
					Logger.WriteLineError($"Error occurred when SDKImageCache dispose, ex:{exception}.");
				}
			}

			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
