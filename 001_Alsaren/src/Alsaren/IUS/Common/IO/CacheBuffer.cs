using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// One block of a large buffer, stored in its cache file.
    /// </summary>
    internal class CacheBuffer : IBuffer
    {
        private readonly CacheStream _cacheStream;

        public long Offset { get; }

        public int Size { get; }

        public byte[] HashCode { get; }

        public CacheBuffer(CacheStream cacheStream, byte[] data)
        {
            _cacheStream = cacheStream;
            Offset = cacheStream.Append(data);
            Size = data.Length;
            HashCode = MD5.GetHash(data);
        }

        public byte[] GetBytes()
        {
            return _cacheStream.Read(Offset, Size);
        }
    }

    /// <summary>
    /// A large single buffer received in blocks and kept in one cache file; its hash code is the MD5 of
    /// all its bytes, as the sender computed it.
    /// </summary>
    internal class CompositCacheBuffer : FileBuffer
    {
        private readonly CacheStream _cacheStream;
        private readonly List<CacheBuffer> _buffers = new List<CacheBuffer>();
        private byte[] _hashCode;

        public CompositCacheBuffer(CacheStream cacheStream)
        {
            _cacheStream = cacheStream;
        }

        public override int Size => _buffers.Sum(x => x.Size);

        public override byte[] HashCode
        {
            get
            {
                if (_hashCode == null)
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        foreach (var buffer in _buffers)
                        {
                            var data = buffer.GetBytes();
                            md5.TransformBlock(data, 0, data.Length, null, 0);
                        }
                        md5.TransformFinalBlock(new byte[0], 0, 0);
                        _hashCode = md5.Hash;
                    }
                }
                return _hashCode;
            }
        }

        public void Add(CacheBuffer buffer)
        {
            _buffers.Add(buffer);
            _hashCode = null;
        }

        public override byte[] ReadBytes(int offset, int count)
        {
            return _cacheStream.Read(_buffers[0].Offset + offset, count);
        }
    }
}
