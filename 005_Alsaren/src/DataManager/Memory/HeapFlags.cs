/*
 * Bit flags for the 16-bit wFlags field of PROCESS_HEAP_ENTRY, using the Win32 heap-walk flag
 * values; they combine with bitwise OR.
 */
using System;
namespace Alsaren.DataManager.Memory;

[Flags]
public enum HeapFlags : ushort
{
    PROCESS_HEAP_REGION = 0x0001,
    PROCESS_HEAP_UNCOMMITTED_RANGE = 0x0002,
    PROCESS_HEAP_ENTRY_BUSY = 0x0004,
    PROCESS_HEAP_ENTRY_MOVEABLE = 0x0010,
    PROCESS_HEAP_ENTRY_DDESHARE = 0x0020
}
