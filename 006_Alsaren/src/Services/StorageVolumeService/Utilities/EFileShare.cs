using System;
using System.Linq;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
    [Flags]
    public enum EFileShare : uint
    {
        /// <summary>
        /// Prevents other processes from opening a file or device if they request delete, read, or write access
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// Enables subsequent open operations on a file or device to request read access otherwise, other processes cannot open the file or device if they request read access. If this flag is not specified, but the file or device has been opened for read access, the function fails.
        /// </summary>
        Read = 0x00000001,

        /// <summary>
        /// Enables subsequent open operations on a file or device to request write access. Otherwise, other processes cannot open the file or device if they request write access. If this flag is not specified, but the file or device has been opened for write access or has a file mapping with write access, the function fails.
        /// </summary>
        Write = 0x00000002,

        /// <summary>
        /// Enables subsequent open operations on a file or device to request delete access. Otherwise, other processes cannot open the file or device if they request delete access. If this flag is not specified, but the file or device has been opened for delete access, the function fails.
        /// 
        /// Note  Delete access allows both delete and rename operations.
        /// </summary>
        Delete = 0x00000004,
    }
}
