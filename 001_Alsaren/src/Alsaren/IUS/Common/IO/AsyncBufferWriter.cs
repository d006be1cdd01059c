/*
 * Writes buffers in the format AsyncBufferReader expects: a 4-byte type flag, then either a
 * sub-buffer count and each sub-buffer in turn, or a 4-byte size and the raw bytes, and last the
 * buffer's HashCode bytes. A nesting counter, shared through FlushTranscation scopes, makes the
 * stream flush once, when the outermost WriteBufferAsync finishes, rather than after every nested
 * sub-buffer.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Alsaren.IUS.Common.IO
{
    public class AsyncBufferWriter
    {
        private const int BlockSize = 1048576;
        private readonly Stream _stream;

        /// <summary>
        /// Depth of the FlushTranscation scopes that are currently open, shared by the recursive
        /// calls of one top-level write.
        /// </summary>
        private int _flushTranscationLevel;

        public AsyncBufferWriter(Stream stream)
        {
            _stream = stream;
        }

        private async Task WriteIntAsync(int value)
        {
            await WriteBinaryAsync(BitConverter.GetBytes(value)).ConfigureAwait(false);
        }

        private async Task WriteBinaryAsync(byte[] value)
        {
            await _stream.WriteAsync(value, 0, value.Length).ConfigureAwait(false);
        }

        /// <summary>
        /// A synchronous flush, called from FlushTranscation.Dispose once the nesting depth falls
        /// back to 0.
        /// </summary>
        private void Flush()
        {
            _stream.Flush();
        }

        private IDisposable CreateFlushTranscation()
        {
            return new FlushTranscation(this);
        }

        public async Task WriteBufferAsync(IBuffer buffer)
        {
            using (CreateFlushTranscation())
            {
                if (buffer is CompositBuffer cb)
                {
                    //Buffer Type Flag
                    await WriteIntAsync(1).ConfigureAwait(false);
                    await WriteIntAsync(cb.Buffers.Length).ConfigureAwait(false);

                    foreach (var subBuffer in cb.Buffers)
                    {
                        await WriteBufferAsync(subBuffer).ConfigureAwait(false);
                    }
                }
                else
                {
                    //Buffer Type Flag
                    await WriteIntAsync(0).ConfigureAwait(false);
                    // File-backed data is streamed in BlockSize pieces instead of being loaded
                    // whole. For 2,500,000 bytes, count is 2, so two 1,048,576-byte blocks are
                    // sent and size drops to 402,848. The tail is then read from offset 2,097,152.
                    // The reader sees only a size and contiguous bytes, so its own chunking does
                    // not depend on this block size.
                    if (buffer is FileBuffer fileBuffer)
                    {
                        var size = fileBuffer.Size;
                        var count = size / BlockSize;

                        await WriteIntAsync(size).ConfigureAwait(false);

                        for (int i = 0; i < count; i++)
                        {
                            var packet = fileBuffer.ReadBytes(BlockSize * i, BlockSize);
                            await WriteBinaryAsync(packet).ConfigureAwait(false);
                            size -= BlockSize;
                        }

                        if (size > 0)
                        {
                            var left = fileBuffer.ReadBytes(BlockSize * count, size);
                            await WriteBinaryAsync(left).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        var data = buffer.GetBytes();
                        // The size prefix must equal the bytes actually sent; otherwise the reader
                        // would fall out of step on the hash and flag that follow.
                        if (data.Length != buffer.Size)
                        {
                            throw new InvalidOperationException(
                                $"Buffer data length and size are not matched.");
                        }

                        await WriteIntAsync(data.Length).ConfigureAwait(false);
                        await WriteBinaryAsync(data).ConfigureAwait(false);
                    }
                }

                //Write buffer hash code
                await WriteBinaryAsync(buffer.HashCode).ConfigureAwait(false);
            }
        }

        private class FlushTranscation : IDisposable
        {
            private readonly AsyncBufferWriter _writer;

            public FlushTranscation(AsyncBufferWriter writer)
            {
                _writer = writer;
                _writer._flushTranscationLevel++;
            }

            public void Dispose()
            {
                _writer._flushTranscationLevel--;

                if (_writer._flushTranscationLevel == 0)
                {
                    _writer.Flush();
                }
            }
        }
    }
}
