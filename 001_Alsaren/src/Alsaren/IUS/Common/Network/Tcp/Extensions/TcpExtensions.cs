/*
 * Encodes and decodes the fixed-size ints and length-prefixed strings sent on a bare ITcp, with
 * sync and async forms of each write. ChannelContext.Accept reads a leaf id string and two ints
 * through these methods, and Channel reads its 4-byte header through ReadBytesAsync. Every read
 * loops until the full requested count arrives.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace Alsaren.IUS.Common.Network.Tcp.Extensions
{
    /// <summary>
    /// Handshake values on a connection: an int is 4 bytes in BitConverter order, a string is its
    /// UTF-8 byte count then the bytes. Each write is flushed at once.
    /// </summary>
    public static class TcpExtensions
    {
        public static int ReadInt(this ITcp tcp)
        {
            return BitConverter.ToInt32(tcp.ReadBytes(4), 0);
        }

        public static string ReadString(this ITcp tcp)
        {
            // ReadInt supplies the length before the bytes. For example, "ab" arrives as a 4-byte
            // 2 followed by two bytes, and a negative prefix fails when ReadBytes creates its
            // array.
            return Encoding.UTF8.GetString(tcp.ReadBytes(tcp.ReadInt()));
        }

        public static void WriteInt(this ITcp tcp, int value)
        {
            tcp.WriteStream.Write(BitConverter.GetBytes(value), 0, 4);
            tcp.WriteStream.Flush();
        }

        public static void WriteString(this ITcp tcp, string value)
        {
            var data = Encoding.UTF8.GetBytes(value);
            // The prefix counts UTF-8 bytes, not characters, so "é" is written as 2 followed by
            // two bytes.
            tcp.WriteStream.Write(BitConverter.GetBytes(data.Length), 0, 4);
            tcp.WriteStream.Write(data, 0, data.Length);
            tcp.WriteStream.Flush();
        }

        public static async Task WriteIntAsync(this ITcp tcp, int value)
        {
            await tcp.WriteStream.WriteAsync(BitConverter.GetBytes(value), 0, 4).ConfigureAwait(false);
            await tcp.WriteStream.FlushAsync().ConfigureAwait(false);
        }

        public static async Task WriteStringAsync(this ITcp tcp, string value)
        {
            var data = Encoding.UTF8.GetBytes(value);
            await tcp.WriteStream.WriteAsync(BitConverter.GetBytes(data.Length), 0, 4).ConfigureAwait(false);
            await tcp.WriteStream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
            await tcp.WriteStream.FlushAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads exactly size bytes; a connection closed by the peer throws ConnectionAbortException.
        /// </summary>
        internal static byte[] ReadBytes(this ITcp tcp, int size)
        {
            var data = new byte[size];
            // A stream read may return fewer bytes than asked, so each pass fills the rest of the
            // array from where the last one stopped.
            for (var read = 0; read < size;)
            {
                var n = tcp.ReadStream.Read(data, read, size - read);
                if (n == 0) throw new ConnectionAbortException();
                read += n;
            }
            return data;
        }

        internal static async Task<byte[]> ReadBytesAsync(this ITcp tcp, int size)
        {
            var data = new byte[size];
            for (var read = 0; read < size;)
            {
                // ConfigureAwait(false) keeps continuations off the caller's context, which
                // Channel's sync wrappers need because they block on these tasks.
                var n = await tcp.ReadStream.ReadAsync(data, read, size - read).ConfigureAwait(false);
                if (n == 0) throw new ConnectionAbortException();
                read += n;
            }
            return data;
        }
    }
}
