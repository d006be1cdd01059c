using System;
using System.Runtime.InteropServices;

namespace Alsaren.DataManager.Memory
{
    /// <summary>
    /// The heap used off Windows: blocks come from the process allocator (Marshal.AllocHGlobal),
    /// and the heap counts the bytes it has handed out. It has no handle of its own.
    /// </summary>
    public class MarshalHeap : IAlsarenHeap
    {
        private readonly object _syncObject = new object();
        private long _usedSize;

        public MarshalHeap(string name)
        {
            HeapName = name;
        }

        public string HeapName { get; private set; }

        public IntPtr Handle => IntPtr.Zero;

        public long UsedSize => _usedSize;

        public IntPtr Allocate(long sizeInBytes, object? debugObj = null)
        {
            var address = Marshal.AllocHGlobal(new IntPtr(sizeInBytes));
            lock (_syncObject)
            {
                _usedSize += sizeInBytes;
            }
            return address;
        }

        public void Deallocate(IntPtr address, long sizeInBytes)
        {
            Marshal.FreeHGlobal(address);
            lock (_syncObject)
            {
                _usedSize -= sizeInBytes;
            }
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return string.Format("MarshalHeap<{0}> used:{1}", HeapName, _usedSize);
        }
    }
}
