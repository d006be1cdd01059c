/*
 * Reads buffers from a stream in the format AsyncBufferWriter produces. ReadBufferAsync first
 * reads a 4-byte type flag. Type 1 means a count follows, then that many nested buffers, each read
 * recursively. Any other value means a 4-byte size and then the raw bytes. Payloads up to
 * LargeSize stay in memory, while larger ones are spread over cache-backed chunks. Every buffer,
 * nested or not, ends with 16 hash bytes that must match the rebuilt buffer's HashCode.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network;

namespace Alsaren.IUS.Common.IO
{
    public class AsyncBufferReader
    {
        /// <summary>
        /// Payloads above 4,194,304 bytes are not held in one array; they are spooled into cache
        /// chunks of this size.
        /// </summary>
        private const int LargeSize = 4194304;

        private readonly Stream _stream;

        public AsyncBufferReader(Stream stream)
        {
            _stream = stream;
        }

        private async Task<int> ReadIntAsync()
        {
            // Integers are decoded in the machine's byte order, which matches
            // BitConverter.GetBytes on the writing side.
            return BitConverter.ToInt32(await ReadBinaryAsync(4).ConfigureAwait(false), 0);
        }

        /// <summary>
        /// Loops because one ReadAsync may return fewer bytes than asked for. For size 10 arriving
        /// as 4 then 6 bytes, the first pass reads 4 bytes into offset 0. The second pass reads the
        /// remaining 6 at offset 4, and since read then equals dataLength the loop ends. Size 0
        /// breaks at once and returns an empty array, and a zero-byte read part way through throws
        /// ConnectionAbortException.
        /// </summary>
        private async Task<byte[]> ReadBinaryAsync(int size)
        {
            var data = new byte[size];
            var dataLength = data.Length;
            var startPosition = 0;
            var read = 0;
            do
            {
                dataLength -= read;

                if (dataLength == 0)
                {
                    break;
                }

                read = await _stream.ReadAsync(data, startPosition, dataLength)
                    .ConfigureAwait(false);

                if (read == 0)
                {
                    throw new ConnectionAbortException();
                }

                if (read != dataLength)
                {
                    startPosition += read;
                }
            } while (read != dataLength);

            return data;
        }

        public async Task<IBuffer> ReadBufferAsync()
        {
            // Check the buffer type
            var bufferType = await ReadIntAsync().ConfigureAwait(false);

            IBuffer buffer;
            if (bufferType == 1)
            {
                var cb = new CompositBuffer();

                // Read sub buffers
                var bufferCount = await ReadIntAsync().ConfigureAwait(false);
                for (var i = 0; i < bufferCount; i++)
                {
                    var subBuffer = await ReadBufferAsync().ConfigureAwait(false);
                    // ReSharper disable once PossibleNullReferenceException
                    cb.Add(subBuffer);
                }

                buffer = cb;
            }
            else
            {
                var bufferSize = await ReadIntAsync().ConfigureAwait(false);

                if (bufferSize <= LargeSize)
                {
                    var data = await ReadBinaryAsync(bufferSize).ConfigureAwait(false);
                    buffer = new ByteBuffer(data);
                }
                else
                {
                    var cacheStream = new CacheStream(IoCache.CreateCache());
                    var largeBuffer = new CompositCacheBuffer(cacheStream);

                    // For 10,000,000 bytes this loop reads two 4,194,304-byte chunks, which leaves
                    // 1,611,392 bytes for the tail read below.
                    while (bufferSize > LargeSize)
                    {
                        var data = await ReadBinaryAsync(LargeSize).ConfigureAwait(false);
                        largeBuffer.Add(new CacheBuffer(cacheStream, data));
                        bufferSize -= LargeSize;
                    }

                    if (bufferSize > 0)
                    {
                        var left = await ReadBinaryAsync(bufferSize).ConfigureAwait(false);
                        largeBuffer.Add(new CacheBuffer(cacheStream, left));
                    }

                    // The cache stream is registered only after every chunk has been added to it.
                    CacheStreamManager.Register(cacheStream);

                    buffer = largeBuffer;
                }
            }

            // Check the buffer hashcode.
            var hashCode = await ReadBinaryAsync(16).ConfigureAwait(false);
            if (!hashCode.SequenceEqual(buffer.HashCode))
            {
                throw new ErrorDataException("Hash error");
            }

            return buffer;
        }
    }
}
