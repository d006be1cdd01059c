/*
 * Subclass of FileStream that adds no state or behaviour: each of its four constructors passes its
 * arguments unchanged to the matching FileStream constructor.
 */
namespace System.IO
{
    /// <summary>
    /// The workstation's file stream: a FileStream on the path as given.
    /// </summary>
    public class AlsarenFileStream : FileStream
    {
        public AlsarenFileStream(string path, FileMode mode)
            : base(path, mode)
        {
        }

        public AlsarenFileStream(string path, FileMode mode, FileAccess access)
            : base(path, mode, access)
        {
        }

        public AlsarenFileStream(string path, FileMode mode, FileAccess access, FileShare share)
            : base(path, mode, access, share)
        {
        }

        /// <summary>
        /// AlsarenIOProvider.NewFileStream calls this overload, with every option given.
        /// </summary>
        public AlsarenFileStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
            : base(path, mode, access, share, bufferSize, options)
        {
        }
    }
}
