/*
 * Wraps a private native heap created through the Kernel32 heap functions and keeps its own record
 * of every block it hands out. The constructor reads the VerifyHeap setting, creates the heap and
 * registers it with HeapManager, and Dispose destroys the heap and unregisters it. Allocate and
 * Deallocate first take the static lock, which all instances share, and then bracket the native
 * call with HeapLock and HeapUnlock. They keep the address-to-HeapItem dictionary and the running
 * used-byte total in step with the native heap. Deallocate accepts only addresses that Allocate
 * returned, and both methods throw once the heap handle is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure.Memory;

namespace Alsaren.DataManager.Memory
{
    public class AndroidTrackableHeap : IAlsarenHeap
    {
        /// <summary>
        /// Static, so this one lock serializes dictionary and handle access across every instance
        /// of this class, not just this heap.
        /// </summary>
        private static object _syncObject = new object();

        private IntPtr _heapPtr;
        private long _heapSize;
        /// <summary>
        /// Sum of the sizes of live blocks: Allocate adds the requested size, and Deallocate
        /// subtracts the size recorded in the block's HeapItem.
        /// </summary>
        private long _totalUseSize;
        private static volatile int _heapAllocCounter = 0;

        private const uint HEAP_GENERATE_EXCEPTIONS = 0x00000004; //  If allocation fails, throw exceptions (ean OOM)
        
        private const uint HEAP_ZERO_MEMORY = 0x00000008;          //  Causes the allocated memory to be initialized to 0.

        internal static bool DebugHeapAlloc = false;

        /// <summary>
        /// Read once in the constructor. When it is false, Verify returns true without calling
        /// HeapValidate.
        /// </summary>
        private bool _verifyHeap;

        /// <summary>
        /// Maps each address returned by Allocate to its recorded size and debug object. Deallocate
        /// throws for any address not found here.
        /// </summary>
        private Dictionary<IntPtr, HeapItem> _heapItems = new Dictionary<IntPtr, HeapItem>();

        // 一个堆不能被多个线程共享
        internal AndroidTrackableHeap(string name, long sizeInBytes, long maxSize)
        {
            // HeapName is set before CreateHeap so that the creation log line and the failure
            // message can include it.
            HeapName = name;
            _verifyHeap = Alsaren.Infrastructure.ResourceManager.GetValue("HeapRobust", "VerifyHeap", false);
            CreateHeap(sizeInBytes, maxSize);
            // A failed creation throws before this line, so only a heap that was actually created
            // gets registered.
            HeapManager.Instance.Register(this, _heapPtr);
        }

        public long UsedSize
        {
            get
            {
                return _totalUseSize;
            }
        }

        public IntPtr Handle
        {
            get
            {
               return(_heapPtr);
            }
        }
        /// <summary>
        /// Returns the size recorded at allocation time, or 0 for an address this heap is not
        /// tracking, including one that was already deallocated.
        /// </summary>
        public long GetItemSize(IntPtr address)
        {
            lock (_syncObject)
            {
                if (_heapItems.ContainsKey(address))
                {
                    return _heapItems[address].Size.ToInt64();
                }

                return 0;
            }
        }

        private void CreateHeap(long sizeInBytes, long maxSize)
        {
            lock (_syncObject)
            {
                _heapSize = sizeInBytes;
                _heapPtr = HeapAPI.HeapCreate(0, new IntPtr(sizeInBytes), new IntPtr(maxSize));
                // The log line is written before the zero check, so a failed creation logs a 0x0
                // handle and then throws.
                Alsaren.Infrastructure.Logger.ForceWriteLine("Create TrackableHeap<{2}>:(0x{0:X},{1})", _heapPtr.ToInt64(), sizeInBytes, HeapName);
                if (_heapPtr == IntPtr.Zero)
                {
                    throw new DMMemoryCrashException(string.Format("Create heap {0} failed. size:({1} bytes)", HeapName, sizeInBytes));
                }
            }
        }

        public void Dispose()
        {
            // The handle is captured before it is zeroed so that UnRegister receives the same
            // handle Register got. On a second Dispose, HeapDestroy is skipped but UnRegister is
            // still called, with a zero handle.
            var tempPtr = _heapPtr;
            lock (_syncObject)
            {
                if (_heapPtr != IntPtr.Zero)
                {
                    HeapAPI.HeapDestroy(_heapPtr);
                    _heapPtr = IntPtr.Zero;
                }
            }
            HeapManager.Instance.UnRegister(this, tempPtr);
        }

        public long Size
        {
            get
            {
                return _heapSize;
            }
        }

        public int Items
        {
            get { lock (_syncObject) { return _heapItems.Count; } }
        }

        public string HeapName { get; set; }

        // Allocate using HeapAlloc, assert fail will cause HeapAlloc crash when debug
        public IntPtr Allocate(long sizeInBytes, object debugObj = null)
        {
            lock (_syncObject)
            {
                if (_heapPtr == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Heap not created yet");
                }
                // HeapLock locks the native heap itself in addition to the managed lock. Every
                // path after a successful lock calls HeapUnlock before leaving.
                if (!HeapAPI.HeapLock(_heapPtr))
                {
                    throw new DMMemoryCrashException(string.Format("Lock heap {0} failed. size:({1} bytes)", HeapName, sizeInBytes));
                }
                var address = HeapAPI.HeapAlloc(_heapPtr, 0, new IntPtr(sizeInBytes));
                if (address == IntPtr.Zero)
                {
                    // GetLastWin32Error returns HeapAlloc's error code because HeapAlloc is
                    // declared with SetLastError = true. The message also embeds this heap's
                    // ToString summary and the global memory status.
                    Alsaren.Infrastructure.Logger.WriteLineError("Heap:{0}. Failed to allocate memory. Size:{1}, error:{2}.\r\nHeapInfo:{3}. \r\nSys:{4}", HeapName, sizeInBytes, System.Runtime.InteropServices.Marshal.GetLastWin32Error(), this, NativeMemory.DumpGlobalMemoryStatus());
                    // Unlocks before throwing so the heap is not left locked for later callers.
                    HeapAPI.HeapUnlock(_heapPtr);
                    throw new DMMemoryCrashException(string.Format("Allocate memory failed. size:({0} bytes)", sizeInBytes));
                }

                ++_heapAllocCounter;
                _totalUseSize += sizeInBytes;

                // Uses indexer assignment rather than Add, so if the native heap hands out an
                // address again after it was freed, the new entry simply replaces the old one.
                _heapItems[address] = new HeapItem(address, sizeInBytes, debugObj);
                HeapAPI.HeapUnlock(_heapPtr);
                return address;
            }
        }

        public void Deallocate(IntPtr address, long sizeInBytes)
        {
            lock (_syncObject)
            {
                if (_heapPtr == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Heap not created yet");
                }

                // A zero address with zero size is a no-op. A zero address with a nonzero size
                // falls through and throws, because Allocate never records a zero address.
                if (address == IntPtr.Zero && sizeInBytes == 0)
                {
                    return;
                }

                HeapItem heapItem;
                if (!_heapItems.TryGetValue(address, out heapItem))
                {
                    throw new DMMemoryCrashException(string.Format("TrackableHeap Deallocate(0x{0:X},{1}). heap on address is not allocated by me", address.ToInt64(), sizeInBytes));
                }

                // The entry leaves the dictionary before validation and before the native free.
                _heapItems.Remove(address);

                // A size of 0 skips the size check. A caller size larger than the recorded one is
                // only logged and the block is still freed: Deallocate(p, 200) on a 128-byte block
                // logs an error, frees the block and lowers UsedSize by 128.
                if (sizeInBytes != 0)
                {
                    if (heapItem.Size.ToInt64() < sizeInBytes)
                    {
                        Alsaren.Infrastructure.Logger.WriteLineError("TrackableHeap Deallocate(0x{0:X},{1}) wrong size. allocated size is:{2}", address.ToInt64(), sizeInBytes, heapItem.Size);
                    }
                }

               // Verify only logs and returns a flag; the free below happens whatever it returns.
               Verify(address);
                if (!HeapAPI.HeapLock(_heapPtr))
                {
                    throw new DMMemoryCrashException(string.Format("Lock heap {0} failed. size:({1} bytes)", HeapName, sizeInBytes));
                }
                --_heapAllocCounter;
                HeapAPI.HeapFree(_heapPtr, 0, address);
                // Subtracts the recorded size, not the caller's sizeInBytes, so UsedSize falls by
                // exactly what Allocate added.
                _totalUseSize -= (long)heapItem.Size;

                HeapAPI.HeapUnlock(_heapPtr);
            }

        }

        public override string ToString()
        {
            lock (_syncObject)
            {
                // Both sizes are divided by 1024000, so a 2048000-byte heap prints as 2.00 MB.
                return String.Format("Name:{3}, Size:{0:f2} MB, items:{1}, used size:{2:f2} MB", Size / 1024000.0f, _heapItems.Count, UsedSize / 1024000.0f, this.HeapName);
            }

        }

        /// <summary>
        /// Does work only when VerifyHeap is enabled. On a validation failure it logs the address,
        /// breaks into an attached debugger when the DebugBreaks/DMCriticalError setting is on, and
        /// returns false.
        /// </summary>
        public bool Verify(IntPtr address)
        {
            if (!_verifyHeap)
            {
                return true;
            }

            // 只会 validate heap，似乎不是 validate address
            // 这是因为 HeapAlloc 指定不 serialize，所以仅仅是 validate heap
            if (!HeapAPI.HeapValidate(_heapPtr, 0, address))
            {
                Alsaren.Infrastructure.Logger.WriteLineError("Verify heap failed. Addr: 0x{0:X}", address.ToInt64());
                if (Alsaren.Infrastructure.ResourceManager.GetValue("DebugBreaks", "DMCriticalError", false))
                {
                    System.Diagnostics.Debugger.Break();
                }

                return false;
            }

            return true;
        }

    }

    /// <summary>
    /// P/Invoke declarations for the Kernel32 heap functions. HeapAlloc, HeapValidate and
    /// GetProcessHeaps are declared with SetLastError, so their failure codes can be read through
    /// Marshal.GetLastWin32Error.
    /// </summary>
    internal class HeapAPI
    {
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        internal static extern IntPtr HeapCreate(uint flOptions, IntPtr dwInitialSize, IntPtr dwMaximumSize);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        internal static extern IntPtr HeapDestroy(IntPtr heapPtr);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", SetLastError = true)]
        internal static extern IntPtr HeapAlloc(IntPtr heapPtr, uint flags, IntPtr size);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", SetLastError = true)]
        internal static extern bool HeapValidate(IntPtr heapPtr, uint flags, IntPtr mem);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        internal static extern bool HeapFree(IntPtr heapPtr, uint flags, IntPtr address);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        internal static extern bool HeapLock(IntPtr heapPtr);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        internal static extern bool HeapUnlock(IntPtr heapPtr);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetProcessHeaps(uint numberOfHeaps, IntPtr[] processHeaps);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool HeapWalk(IntPtr hHeap, ref PROCESS_HEAP_ENTRY lpEntry);

        

    }

}
