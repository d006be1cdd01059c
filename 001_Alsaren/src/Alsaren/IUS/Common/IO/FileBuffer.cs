namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// A single buffer whose bytes stay in a file; it is written and saved block by block.
    /// </summary>
    public abstract class FileBuffer : IBuffer
    {
        public abstract int Size { get; }

        public abstract byte[] HashCode { get; }

        public abstract byte[] ReadBytes(int offset, int count);

        public byte[] GetBytes()
        {
            return ReadBytes(0, Size);
        }
    }
}
