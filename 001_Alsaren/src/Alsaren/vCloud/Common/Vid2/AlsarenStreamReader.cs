/*
 * Reads back the primitive values, strings and length-prefixed byte blocks that
 * AlsarenStreamWriter produces, in the same sizes and encodings. Strings and blocks both start
 * with a 4-byte length that is checked against the remaining stream before any buffer is
 * allocated.
 */
using System;
using System.IO;
using System.Text;

namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// Reads the little-endian-on-this-platform values written by AlsarenStreamWriter using
    /// BitConverter.
    /// </summary>
    internal class AlsarenStreamReader
    {
        private readonly Stream _stream;

        public AlsarenStreamReader(Stream stream)
        {
            this._stream = stream;
        }

        /// <summary>
        /// The prefix is a byte count, not a character count: a 2-character string is stored as 4
        /// UTF-16 bytes and read back with length 4.
        /// </summary>
        public string ReadString()
        {
            var length = this.ReadLength();
            var readed = new byte[length];
            this._stream.Read(readed, 0, length);
            return Encoding.Unicode.GetString(readed, 0, readed.Length);
        }

        public int ReadInt()
        {
            var readed = new byte[4];
            this._stream.Read(readed, 0, 4);
            return BitConverter.ToInt32(readed, 0);
        }

        public short ReadShort()
        {
            var readed = new byte[2];
            this._stream.Read(readed, 0, 2);
            return BitConverter.ToInt16(readed, 0);
        }

        public long ReadLong()
        {
            var readed = new byte[8];
            this._stream.Read(readed, 0, 8);
            return BitConverter.ToInt64(readed, 0);
        }

        public float ReadFloat()
        {
            var readed = new byte[4];
            this._stream.Read(readed, 0, 4);
            return BitConverter.ToSingle(readed, 0);
        }

        public double ReadDouble()
        {
            var readed = new byte[8];
            this._stream.Read(readed, 0, 8);
            return BitConverter.ToDouble(readed, 0);
        }
        /// <summary>
        /// Any nonzero byte decodes as true.
        /// </summary>
        public bool ReadBool()
        {
            var readed = new byte[1];
            this._stream.Read(readed, 0, 1);
            return BitConverter.ToBoolean(readed, 0);
        }

        public byte ReadByte()
        {
            return (byte)this._stream.ReadByte();
        }

        /// <summary>
        /// Returns an empty array for a zero prefix; ReadLength's check keeps a corrupt prefix from
        /// allocating more than the stream still holds.
        /// </summary>
        public byte[] ReadBytes()
        {
            var length = this.ReadLength();
            var data = new byte[length];
            this._stream.Read(data, 0, length);
            return data;
        }

        /// <summary>
        /// Example: with 10 bytes left after the prefix, a prefix of 12 throws InvalidDataException
        /// and a prefix of 10 passes; non-seekable streams are checked only for a negative value.
        /// </summary>
        private int ReadLength()
        {
            var length = this.ReadInt();
            if (length < 0 || (this._stream.CanSeek && length > this._stream.Length - this._stream.Position))
            {
                throw new InvalidDataException("Length prefix exceeds the remaining data.");
            }

            return length;
        }

        /// <summary>
        /// Expects the block length to be a multiple of 8: a 16-byte block yields 2 longs, while a
        /// length that is not a multiple of 8 makes BlockCopy throw, because the destination holds
        /// only length/8 longs.
        /// </summary>
        public long[] ReadLongs()
        {
            var data = this.ReadBytes();
            var longs = new long[data.Length / 8];
            Buffer.BlockCopy(data, 0, longs, 0, data.Length);
            return longs;
        }
    }
}
