/*
 * Fields follow the Win32 PROCESS_HEAP_ENTRY order, with wFlags typed as HeapFlags. Field order
 * and widths decide the layout when the struct is marshalled.
 */
using System;
namespace Alsaren.DataManager.Memory;

public struct PROCESS_HEAP_ENTRY
{
    public IntPtr lpData;
    public uint cbData;
    public byte cbOverhead;
    public byte iRegionIndex;
    public HeapFlags wFlags;
    public uint dwCommittedSize;
    public uint dwUnCommittedSize;
    public IntPtr lpFirstBlock;
    public IntPtr lpLastBlock;
}
