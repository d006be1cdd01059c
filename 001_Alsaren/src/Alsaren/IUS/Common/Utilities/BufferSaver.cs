using System;
using System.IO;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Writes a received buffer's bytes to a stream; a file-backed buffer is copied block by block.
    /// </summary>
    public static class BufferSaver
    {
        private const int BlockSize = 1048576;

        public static void Save(IBuffer buffer, Stream stream)
        {
            if (buffer is FileBuffer fileBuffer)
            {
                for (var offset = 0; offset < fileBuffer.Size; offset += BlockSize)
                {
                    var block = fileBuffer.ReadBytes(offset, Math.Min(BlockSize, fileBuffer.Size - offset));
                    stream.Write(block, 0, block.Length);
                }
            }
            else
            {
                var data = buffer.GetBytes();
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
