using System;
using System.Collections.Generic;
using System.IO;

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// Creates the temporary file a large received buffer is kept in; the file is deleted when closed.
    /// </summary>
    internal static class IoCache
    {
        public static Stream CreateCache()
        {
            return new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096,
                FileOptions.DeleteOnClose);
        }
    }

    /// <summary>
    /// Appends blocks to a cache file and reads them back by position.
    /// </summary>
    internal class CacheStream : IDisposable
    {
        private readonly Stream _stream;

        public CacheStream(Stream stream)
        {
            _stream = stream;
        }

        public long Append(byte[] data)
        {
            lock (_stream)
            {
                var offset = _stream.Length;
                _stream.Position = offset;
                _stream.Write(data, 0, data.Length);
                return offset;
            }
        }

        public byte[] Read(long offset, int count)
        {
            lock (_stream)
            {
                var data = new byte[count];
                _stream.Position = offset;
                var read = 0;
                while (read < count)
                {
                    var n = _stream.Read(data, read, count - read);
                    if (n == 0) throw new EndOfStreamException();
                    read += n;
                }
                return data;
            }
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }

    /// <summary>
    /// Keeps the cache files of received buffers until the process exits; a cache nobody holds any
    /// more is closed by its finalizer.
    /// </summary>
    internal static class CacheStreamManager
    {
        private static readonly List<WeakReference<CacheStream>> Streams = new List<WeakReference<CacheStream>>();

        static CacheStreamManager()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                lock (Streams)
                {
                    foreach (var reference in Streams)
                    {
                        if (reference.TryGetTarget(out var stream)) stream.Dispose();
                    }
                }
            };
        }

        public static void Register(CacheStream cacheStream)
        {
            lock (Streams)
            {
                Streams.RemoveAll(x => !x.TryGetTarget(out _));
                Streams.Add(new WeakReference<CacheStream>(cacheStream));
            }
        }
    }
}
