namespace Alsaren.DataManager.Memory {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using Alsaren.Infrastructure;
    using Alsaren.DataManager.Infrastructure.Memory;
    /// <summary>
    /// A pool of memory can be managed by this domain.
    /// </summary>
    public class TrackableHeap : IAlsarenHeap, IDisposable {
        #region Member Variables

        #region Heap Handle
        /// <summary>
        /// Value represents heap address.
        /// </summary>
        private IntPtr _heapPtr = IntPtr.Zero;
        /// <summary>
        /// Value represents heap size.
        /// </summary>
        private long _heapSize;

        /// <summary>
        /// Running byte total for this heap: Allocate adds the requested size and Deallocate
        /// subtracts the size recorded at allocation, so a wrong size passed to Deallocate never
        /// skews it.
        /// </summary>
        long _totalUseSize = 0;

        /// <summary>
        /// Never read within this class.
        /// </summary>
        internal static bool DebugHeapAlloc = false;
        /// <summary>
        /// Shared by every heap and updated under the shared lock, so it counts live blocks across
        /// all heaps, not per heap.
        /// </summary>
        private static volatile int _heapAllocCounter;

        private const uint HEAP_GENERATE_EXCEPTIONS = 0x00000004;
        private const uint HEAP_ZERO_MEMORY = 0x00000008;
        // ReSharper disable once InconsistentNaming
        private static bool test = false;
        #endregion
        /// <summary>
        /// One lock shared by all heaps: allocations on different heaps serialize against each
        /// other, and the static tracking tables rely on this.
        /// </summary>
        static object _syncObject = new object();
        bool _verifyHeap = false;
        /// <summary>
        /// Starts false and is never set within this class, so the per-call Alloc and Deallocate
        /// trace lines stay off unless something else turns them on.
        /// </summary>
        bool _monitorHeap = false;
        /// <summary>
        /// memory address and allocation stacks
        /// </summary>
        static Dictionary<IntPtr, string> _allocatedEntryStacks = new Dictionary<IntPtr, string>();
        /// <summary>
        /// Maps each allocation call stack to the number of live blocks it allocated; DumpDelta
        /// resets each count to 1 after logging.
        /// </summary>
        static Dictionary<string, int> _stackRepeatMap = new Dictionary<string, int>();
        /// <summary>
        /// Read once in the static constructor, so changing the setting takes effect only after a
        /// restart.
        /// </summary>
        static bool _trackAllocationStack = false;
        /// <summary>
        /// Instance field overwritten on every tracked allocation and cleared on every
        /// deallocation; it holds only the most recent stack.
        /// </summary>
        System.Diagnostics.StackTrace _stack;
        #endregion

        /// <summary>
        /// Gets total bytes of using
        /// </summary>
        /// <returns>
        /// The total bytes.
        /// </returns>
        public long UsedSize {
            get {
                return _totalUseSize;
            }
        }

        /// <summary>
        /// Get the heap handle
        /// </summary>
        public IntPtr Handle{
            get{return _heapPtr;}
        }

        /// <summary>
        /// get size for specified memory address
        /// </summary>
        /// <returns>
        /// The item size.
        /// </returns>
        /// <param name="address">
        /// Address.
        /// </param>
        public long GetItemSize(IntPtr address)
        {
            lock (_syncObject)
            {
                // Unknown addresses, including zero, report a size of 0 rather than throwing.
                if (_heapItems.ContainsKey(address))
                    return _heapItems[address].Size.ToInt64();

                return 0;
            }
        }
        /// <summary>
        /// Gets the total <see cref="Alsaren.DataManager.Memory.TrackableHeap"/> size in bytes.
        /// </summary>
        /// <value>The size.</value>
        public long Size
        {
            get { return _heapSize; }
        }
        /// <summary>
        /// Gets how many items allocated in the heap
        /// </summary>
        /// <value>The items.</value>
        public int Items
        {
            get
            {
                lock (_syncObject)
                {
                    return _heapItems.Count;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string HeapName { get; set; }

        /// <summary>
        /// Initializes the <see cref="Alsaren.DataManager.Memory.TrackableHeap"/> class.
        /// </summary>
        static TrackableHeap()
        {
            // Stack capture is costly, so it is opt-in through configuration.
            _trackAllocationStack = Alsaren.Infrastructure.ResourceManager.GetValue<bool>("DebugLog", "TrackableHeapStack", false);
        }
        /// <summary>
        /// Allocated items by address.
        /// </summary>
        Dictionary<IntPtr, HeapItem> _heapItems = new Dictionary<IntPtr, HeapItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Alsaren.DataManager.Memory.TrackableHeap"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="sizeInBytes">Size in bytes.</param>
        /// <param name="maxSize">Max size.</param>
        internal TrackableHeap(string name, long sizeInBytes, long maxSize)
        {
            HeapName = name;
            // Validation is off by default; when off, Verify returns true without checking.
            _verifyHeap = Alsaren.Infrastructure.ResourceManager.GetValue<bool>("HeapRobust", "VerifyHeap", false);
            CreateHeap(sizeInBytes, maxSize);
            // Registration happens only after CreateHeap succeeds; if creation throws, the heap is
            // never registered.
            HeapManager.Instance.Register(this, this.Handle);
        }

        private void CreateHeap(long sizeInBytes, long maxSize)
        {
            lock (_syncObject)
            {
                _heapSize = sizeInBytes;
                // A maximum size of 0 lets the heap grow; a nonzero maximum fixes its size.
                _heapPtr = HeapAPI.HeapCreate(0,
                    new IntPtr(sizeInBytes),
                    new IntPtr(maxSize));
                // Logged before the zero check, so a failed creation also appears in the log with
                // address 0.
                Logger.ForceWriteLine("Create TrackableHeap<{2}>:(0x{0:X},{1})", (long)_heapPtr, sizeInBytes, HeapName);
                if (_heapPtr == IntPtr.Zero)
                {
                    throw new DMMemoryCrashException(string.Format("Create heap {0} failed. size:({1} bytes)",
                                                               HeapName, sizeInBytes));
                }
            }
        }

        /// <summary>
        /// Destroys the heap and unregisters it from the heap manager.
        /// </summary>
        public  void Dispose()
        {
            // Taken before the handle is cleared so UnRegister gets the same handle Register
            // received.
            IntPtr handle = this._heapPtr;
            lock (_syncObject)
            {
                // Makes Dispose idempotent; a second call only unregisters again.
                if (_heapPtr != IntPtr.Zero) 
                { 
                    HeapAPI.HeapDestroy(_heapPtr);
                    _heapPtr = IntPtr.Zero; 
                }
            }
            HeapManager.Instance.UnRegister(this, handle);
        }
        /// <summary>
        /// Allocates a block of memory from the same heap.
        /// </summary>
        /// <returns>The allocate.</returns>
        /// <param name="sizeInBytes">Size in bytes.</param>
        /// <param name="debugObj">Debug object.</param>
        public IntPtr Allocate(long sizeInBytes ,object debugObj = null)
        {
            lock (_syncObject)
            {
                if (_heapPtr == IntPtr.Zero)
                    throw new InvalidOperationException("Heap not created yet");

                // Locks the native heap in addition to the managed lock, so native code walking
                // the heap sees a consistent state.
                if (!HeapAPI.HeapLock(_heapPtr))
                {
                    throw new DMMemoryCrashException(string.Format("Lock heap {0} failed. size:({1} bytes)",
                                                                 HeapName, sizeInBytes));
                }
                IntPtr p = HeapAPI.HeapAlloc(_heapPtr, 0 , new IntPtr(sizeInBytes));
                if (p == IntPtr.Zero)
                {
                    Alsaren.Infrastructure.Logger.WriteLineError(
                        "Heap:{0}. Failed to allocate memory. Size:{1}, error:{2}.\r\nHeapInfo:{3}. \r\nSys:{4}", HeapName,sizeInBytes ,Marshal.GetLastWin32Error(), this,NativeMemory.DumpGlobalMemoryStatus()
                        );
                    // The heap must be unlocked before throwing or it stays locked for every later
                    // caller.
                    HeapAPI.HeapUnlock(_heapPtr);
                    throw new DMMemoryCrashException(string.Format("Allocate memory failed. size:({0} bytes)", sizeInBytes));
                }
                _heapAllocCounter++;
                _totalUseSize += sizeInBytes;

                // The indexer overwrites an existing entry rather than throwing on a duplicate
                // address.
                _heapItems[p] = new HeapItem(p, sizeInBytes, debugObj);
                HeapAPI.HeapUnlock(_heapPtr);

                Alsaren.Infrastructure.Logger.ForceWriteLineIf(_monitorHeap, "Heap:{0}->Alloc({1}:{2})", HeapName,p,sizeInBytes);

                if (_trackAllocationStack)
                {
                    _stack = new System.Diagnostics.StackTrace(true);
                    // This table is static and shared by all heaps, so it uses its own lock as
                    // well; DumpDelta takes only this lock.
                    lock (((ICollection)_stackRepeatMap).SyncRoot)
                    {
                        var key = _stack.ToString();
                        int cnt;
                        // A missing key leaves cnt at 0, so a first allocation stores 1.
                        _stackRepeatMap.TryGetValue(key, out cnt);
                        _stackRepeatMap[key] = cnt + 1;
                        _allocatedEntryStacks[p] = key;
                    }
                }
                return p; 
            }
        }

        /// <summary>
        /// Deallocates a block of memory from the same heap.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="sizeInBytes">Size in bytes.</param>
        public void Deallocate(IntPtr address, long sizeInBytes)
        {

            Alsaren.Infrastructure.Logger.ForceWriteLineIf(_monitorHeap, "Heap:{0}->Deallocate({1}:{2})", HeapName, address, sizeInBytes);

            lock (_syncObject)
            {
                if (_heapPtr == IntPtr.Zero)
                    throw new InvalidOperationException("Heap not created yet");

                // A zero address with zero size is a no-op; a zero address with a nonzero size
                // still reaches the lookup and throws.
                if (address == IntPtr.Zero && sizeInBytes == 0)
                    return;
                HeapItem heapItem;
                if (!_heapItems.TryGetValue(address, out heapItem))
                    throw new DMMemoryCrashException(string.Format("TrackableHeap Deallocate(0x{0:X},{1}). heap on address is not allocated by me" , (long)address,sizeInBytes));

                // Removed before the size check and HeapFree, so if a later step throws the block
                // is no longer tracked.
                _heapItems.Remove(address);

                // A size of 0 skips the check. Only a size larger than the recorded one is
                // reported, and it is logged, not thrown.
                if (sizeInBytes != 0 && heapItem.Size.ToInt64() < sizeInBytes)
                {
                    Logger.WriteLineError("TrackableHeap:{3}->Deallocate(0x{0:X},{1}) wrong size. allocated size is:{2}", (long)address, sizeInBytes ,heapItem.Size,HeapName);
                }

                // Runs before HeapFree because validating a block that is already freed is
                // meaningless. The result is ignored, so a failed check is logged but the free
                // still proceeds.
                Verify(address);

                if (!HeapAPI.HeapLock(_heapPtr))
                {
                    throw new DMMemoryCrashException(string.Format("Lock heap {0} failed. size:({1} bytes)",
                                                                 HeapName, sizeInBytes));
                }
                _heapAllocCounter--;
                HeapAPI.HeapFree(_heapPtr, 0, address); 
                // Subtracts the recorded size, not the caller's value, so UsedSize matches the
                // earlier addition.
                _totalUseSize -= (long)heapItem.Size;

                HeapAPI.HeapUnlock(_heapPtr);

                if (_trackAllocationStack)
                {
                    lock (((ICollection)_stackRepeatMap).SyncRoot)
                    {
                        string stack;
                        if (_allocatedEntryStacks.TryGetValue(address, out stack))
                        {
                            _allocatedEntryStacks.Remove(address);
                            int cnt;
                            // The count drops by one per free and the key is removed at zero, so
                            // the map holds only stacks with live blocks.
                            if(_stackRepeatMap.TryGetValue(stack, out cnt))
                            {
                                cnt--;
                                if(cnt == 0)
                                    _stackRepeatMap.Remove(stack);
                                else
                                    _stackRepeatMap[stack] = cnt;
                            }
                        }
                    }
                }
            	_stack = null;
            	return;
            }
            
        }

        /// <summary>
        /// Support to human readable string
        /// </summary>
        public override string ToString()
        {
            lock (_syncObject)
            {
                // Divides by 1,024,000 rather than 1,048,576, so "MB" here is slightly larger than
                // a binary MiB. Example: 2,048,000 bytes prints as 2.00.
                return string.Format("Name:{3}<{4:X8}>, Size:{0:f2} MB, items:{1}, used size:{2:f2} MB", 
                    Size/1024000.0f,
                    _heapItems.Count,
                    UsedSize/1024000.0f,
                    HeapName,GetHashCode());
            }
        }

        /// <summary>
        /// Identifies whether a region of a memory block is valid by calling the <see cref="Alsaren.DataManager.Memory.HeapAPI.HeapValidate(System.IntPtr,System.UInt32,System.IntPtr)"/>function.
        /// </summary>
        public bool Verify(IntPtr address)
        {
            if (!_verifyHeap)
                return true;
            if (!HeapAPI.HeapValidate(_heapPtr, 0, address))
            {
                Logger.WriteLineError("Heap:{1}->Verify heap failed. Addr: 0x{0:X}", (long)address, HeapName);
                // Breaks into an attached debugger only when that setting is enabled.
                if (Alsaren.Infrastructure.ResourceManager.GetValue<bool>("DebugBreaks", "DMCriticalError", false))
                    System.Diagnostics.Debugger.Break();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dump VHeap delta log
        /// </summary>
        public static void DumpDelta()
        {
            // ReSharper disable once InconsistentlySynchronizedField
            Alsaren.Infrastructure.Logger.ForceWriteLine("TrackableHeap.DumpDelta");
            // Reads only the static stack tables, so it takes the stack table's lock and not the
            // heap lock.
            lock (((ICollection)_stackRepeatMap).SyncRoot)
            {
                foreach (var i in _stackRepeatMap)
                {
                    // Stacks with more than one live block are printed in full; single ones are
                    // cut to 500 characters to keep the log short.
                    if (i.Value > 1)
                        Alsaren.Infrastructure.Logger.ForceWriteLine("Repeat counter:{0} Stack:\r\n{1}", i.Value, i.Key);
                    else
                    {
                        string str = i.Key;
                        Alsaren.Infrastructure.Logger.ForceWriteLine("Repeat counter:{0} Stack:\r\n{1}", i.Value, str.Substring(0, Math.Min(500, str.Length)));
                    }
                }
                // Resetting to 1 instead of 0 keeps the entries, so the next dump shows only
                // growth since this one. Iterating over a copy of the keys allows assignment
                // inside the loop.
                foreach (var i in new List<string>(_stackRepeatMap.Keys))
                    _stackRepeatMap[i] = 1;
            }
        }
    }
    /// <summary>
    /// Heap item used to store debug information which used to help user fix heap problem,
    /// such as LeakDetector code.
    /// </summary>
    internal class HeapItem
    {
        /// <summary>
        /// Gets the enter info.
        /// </summary>
        /// <value>The enter info.</value>
        public object EnterInfo { get; private set; }

        /// <summary>
        /// Gets the exit info.
        /// </summary>
        /// <value>The exit info.</value>
        public string ExitInfo { get; private set; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>The address.</value>
        public IntPtr Address { get; private set; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>The size.</value>
        public IntPtr Size { get; private set; }

        /// <summary>
        /// Gets the allocated time.
        /// </summary>
        public Alsaren.DataManager.Data.TimeStamp AllocatedTime { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Alsaren.DataManager.Memory.HeapItem"/> class.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="size">Size.</param>
        /// <param name="debugobj">Debugobj.</param>
        internal HeapItem(IntPtr address, IntPtr size, object debugobj = null)
        {
            Address = address;
            Size = size;
            this.EnterInfo = debugobj;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Alsaren.DataManager.Memory.HeapItem"/> class.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="size">Size.</param>
        /// <param name="debugobj">Debugobj.</param>
        internal HeapItem(IntPtr address, long size, object debugobj = null)
        {
            Address = address;
            // Converting a long to IntPtr throws OverflowException in a 32-bit process when the
            // size exceeds the int range.
            Size = new IntPtr(size);
            this.EnterInfo = debugobj;
        }
        /// <summary>
        /// Support to human readable string
        /// </summary>
      public override string ToString()
      {
          // Shows the size only; the address and debug object are left out.
          return string.Format("({0})", Size.ToInt64());
      }
    }
}
