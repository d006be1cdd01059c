using System;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Memory
{
    /// <summary>
    /// Memory handed out from one heap. Made without a heap, it creates its own ("Shared").
    /// </summary>
    public class SharedMemory : ISharedMemory
    {
        public SharedMemory(IAlsarenHeap heap)
        {
            Heap = heap ?? SharedMemoryFactory.CreateHeap("Shared", 1024000);
        }

        public IAlsarenHeap Heap { get; private set; }

        public IntPtr Allocate(long size, object? debugObj = null)
        {
            return Heap.Allocate(size, debugObj);
        }

        /// <summary>
        /// Blocks are freed one by one; a heap is not recycled as a whole.
        /// </summary>
        public bool Reset()
        {
            return false;
        }

        public void Free(IntPtr address, long size)
        {
            Heap.Deallocate(address, size);
        }

        public bool VerifyHeap(IntPtr address, long size, string callerName)
        {
            var trackableHeap = Heap as TrackableHeap;
            if (trackableHeap == null || trackableHeap.Verify(address))
            {
                return true;
            }
            Logger.WriteLineError("SharedMemory.VerifyHeap failed. Addr:0x{0:X}, size:{1}, caller:{2}", address.ToInt64(), size, callerName);
            return false;
        }

        public long getAllocatedSize(IntPtr address)
        {
            var trackableHeap = Heap as TrackableHeap;
            return trackableHeap == null ? 0 : trackableHeap.GetItemSize(address);
        }

        public void Dump()
        {
            Logger.ForceWriteLine("SharedMemory.Dump: {0}, used {1} bytes", Heap, Heap.UsedSize);
        }

        public void Dispose()
        {
            Heap.Dispose();
        }
    }
}
