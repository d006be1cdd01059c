using Alsaren.IUS.Common.Utilities;

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// A single buffer over one byte array; its hash code is the MD5 of the bytes.
    /// </summary>
    public class ByteBuffer : IBuffer
    {
        private readonly byte[] _data;
        private byte[] _hashCode;

        public ByteBuffer(byte[] data)
        {
            _data = data;
        }

        public int Size => _data.Length;

        public byte[] HashCode => _hashCode ?? (_hashCode = MD5.GetHash(_data));

        public byte[] GetBytes()
        {
            return _data;
        }
    }
}
