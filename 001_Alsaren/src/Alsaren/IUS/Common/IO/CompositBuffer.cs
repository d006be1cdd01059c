using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// An ordered group of buffers; its hash code is the MD5 of its children's hash codes.
    /// </summary>
    public class CompositBuffer : IBuffer
    {
        private readonly List<IBuffer> _buffers = new List<IBuffer>();
        private byte[] _hashCode;

        public IBuffer[] Buffers => _buffers.ToArray();

        public int Size => _buffers.Sum(x => x.Size);

        public byte[] HashCode => _hashCode ?? (_hashCode = MD5.GetHash(_buffers.SelectMany(x => x.HashCode).ToArray()));

        public void Add(IBuffer buffer)
        {
            _buffers.Add(buffer);
            _hashCode = null;
        }

        public byte[] GetBytes()
        {
            return _buffers.SelectMany(x => x.GetBytes()).ToArray();
        }
    }
}
