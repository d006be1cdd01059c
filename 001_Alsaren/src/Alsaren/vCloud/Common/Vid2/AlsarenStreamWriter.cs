/*
 * Writes primitive values, UTF-16 strings and byte blocks to a stream in the byte order
 * BitConverter uses on the running machine, which AlsarenStreamReader expects. Strings and blocks
 * get a 4-byte length prefix, while single bytes and bools get none, so readers must know those
 * positions from the record layout.
 */
using System;
using System.IO;
using System.Text;

namespace Alsaren.vCloud.Common.Vid2
{
    internal class AlsarenStreamWriter
    {
        private readonly Stream _stream;

        public AlsarenStreamWriter(Stream stream)
        {
            this._stream = stream;
        }

        /// <summary>
        /// A null value throws from Encoding.Unicode.GetBytes, so every string property must be set
        /// before serialising. "AB" produces the prefix 4 followed by 4 bytes.
        /// </summary>
        public void WriteString(string value)
        {
            var data = Encoding.Unicode.GetBytes(value);
            this.WriteInt(data.Length);
            this._stream.Write(data, 0, data.Length);
        }

        public void WriteInt(int value)
        {
            this._stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public void WriteShort(short value)
        {
            this._stream.Write(BitConverter.GetBytes(value), 0, 2);
        }

        public void WriteLong(long value)
        {
            this._stream.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public void WriteFloat(float value)
        {
            this._stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public void WriteDouble(double value)
        {
            this._stream.Write(BitConverter.GetBytes(value), 0, 8);
        }

        /// <summary>
        /// BitConverter.GetBytes(bool) returns a single byte, so a bool takes exactly one byte on
        /// the wire.
        /// </summary>
        public void WriteBool(bool value)
        {
            this._stream.Write(BitConverter.GetBytes(value), 0, 1);
        }

        public void WriteByte(byte value)
        {
            this._stream.WriteByte(value);
        }

        /// <summary>
        /// The prefix is the array length, so an empty array writes just four zero bytes.
        /// </summary>
        public void WriteBytes(byte[] value)
        {
            this.WriteInt(value.Length);
            this._stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Packs the longs into 8 bytes each and writes them as one length-prefixed block; 3
        /// offsets become a 4-byte prefix of 24 followed by 24 bytes, which ReadLongs turns back
        /// into 3 values.
        /// </summary>
        public void WriteLongs(long[] value)
        {
            var data = new byte[value.Length * 8];
            Buffer.BlockCopy(value, 0, data, 0, data.Length);
            this.WriteBytes(data);
        }
    }
}
