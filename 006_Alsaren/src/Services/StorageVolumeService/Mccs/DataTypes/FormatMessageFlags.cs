/*
 * Flags for the Win32 FormatMessage call; they combine by OR, e.g. AllocateBuffer | FromSystem |
 * IgnoreInserts = 0x1300.
 */
using System;

namespace Alsaren.Services.StorageVolumeService.Mccs.DataTypes
{
    [Flags]
    internal enum FormatMessageFlags : uint
    {
        AllocateBuffer = 0x00000100,
        IgnoreInserts = 0x00000200,
        FromSystem = 0x00001000,
        ArgumentArray = 0x00002000,
        FromHModule = 0x00000800,
        FromString = 0x00000400,
    }
}
