/*
 * Keeps a process-wide registry from native heap handles to IAlsarenHeap objects and writes a heap
 * report to the log on demand. Register and UnRegister update the registry under a lock. Dump
 * lists every heap of the process, names the registered ones, and walks each unregistered heap to
 * total its regions. Those totals are kept between calls in _heapSizes, so the "Modified heaps"
 * section lists only new heaps and heaps whose totals changed since the last Dump.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Memory;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Infrastructure.Memory
{
    public class HeapManager
    {
        /// <summary>
        /// The single instance is created at type load; the constructor is private, so Instance is
        /// the only way to reach it.
        /// </summary>
        private static HeapManager _heapManager = new HeapManager();
        /// <summary>
        /// Last totals per unregistered heap, updated by Dump and compared against on the next
        /// call.
        /// </summary>
        Dictionary<IntPtr, HeapInfo> _heapSizes = new Dictionary<IntPtr, HeapInfo>();
        Dictionary<IntPtr, IAlsarenHeap> _heaps = new Dictionary<IntPtr,IAlsarenHeap>();
        /// <summary>
        /// Divisor for the megabyte figures in the report: 1024 * 1000 = 1,024,000 bytes.
        /// </summary>
        static double Mb = 1024 * 1000;
        HeapManager()
        {
        }
        public static HeapManager Instance
        {
            get {
                return _heapManager;
            }
        }
        public void Register(IAlsarenHeap heap, IntPtr handle)
        {
            lock (_heaps)
            {
                // Indexer assignment replaces an earlier registration of the same handle instead
                // of throwing.
                _heaps[handle] =heap;
            }
        }
        public void Dump()
        {
            Logger.ForceWriteLine("DumpHeaps:");
            Dictionary<IntPtr, HeapInfo> modified = new Dictionary<IntPtr, HeapInfo>();

            IntPtr[] processHeaps = GetProcessHeaps();
            for (int i = 0; i < processHeaps.Length; i++) {
                IntPtr heap = processHeaps[i];
                IAlsarenHeap name;
                if (_heaps.TryGetValue(heap, out name)) {
                    Logger.ForceWriteLine("{0}\t:0x{1:X} - {2}",i,heap.ToInt64(),name);
                } else {
                    Logger.ForceWriteLine("{0}\t:0x{1:X}", i, heap.ToInt64());

                    // Index records the heap's position in this call's enumeration; HeapInfo
                    // equality ignores it, so a heap that only changes position is not reported as
                    // changed.
                    HeapInfo info = new HeapInfo(i, 0, 0);
                    // A zeroed entry makes HeapWalk start from the first entry of the heap.
                    PROCESS_HEAP_ENTRY pHeapEntry = new PROCESS_HEAP_ENTRY();
                    if (HeapAPI.HeapLock(heap)) {
                        while (HeapAPI.HeapWalk(heap, ref pHeapEntry)) { 
                            // Only region entries are counted, and for each one the committed plus
                            // uncommitted size is added to Size.
                            if ((pHeapEntry.wFlags&HeapFlags.PROCESS_HEAP_REGION)!=0)
                            {
                                 info.Size+=  pHeapEntry.dwCommittedSize+pHeapEntry.dwUnCommittedSize;
                                 info.cbData += pHeapEntry.cbData;
                                 info.Items++;
                            }
                        }
                        HeapInfo oldInfo;
                        if (_heapSizes.TryGetValue(heap, out oldInfo))
                        {
                            if(oldInfo !=info){
                                modified[heap] = info;
                            }
                        }
                        else
                        {
                            // A heap seen for the first time is stored and also reported; since
                            // the stored value is the new one, its report line shows the same
                            // figures on both sides, e.g. items:3->3.
                            _heapSizes[heap] = info;
                            modified[heap] = info;
                        }
                    }
                    else
                    {
                        Logger.WriteLineError("Failed to lock heap {0:X}", heap.ToInt64());
                    }
                    HeapAPI.HeapUnlock(heap);
                }
            }
            if (modified.Count > 0) {
                Logger.ForceWriteLine("Modified heaps:");
                foreach (var pair in modified) {
                    // For a changed heap, _heapSizes still holds the previous totals here, so the
                    // line shows old->new before the stored value is replaced.
                    var oldInfo = _heapSizes[pair.Key];
                    Logger.ForceWriteLine("{5}-0x:{0:X}\t: items:{1}->{2}, mem:{3:F2}M->{4:F2}M, data:{6:F2}M->{7:F2}M", pair.Key.ToInt64(), oldInfo.Items, pair.Value.Items, oldInfo.Size / Mb, pair.Value.Size / Mb, pair.Value.Index, oldInfo.cbData / Mb, pair.Value.cbData / Mb);
                    _heapSizes[pair.Key] = pair.Value;
                }
            }
        }
        public void UnRegister(IAlsarenHeap heap, IntPtr handle)
        {
            lock (_heaps)
            {
                _heaps.Remove(handle);
            }
        }
        static IntPtr[] GetProcessHeaps()
        {
            // The first call, with a zero-sized buffer, returns the heap count, which sizes the
            // array for the second call.
            uint cHeaps = HeapAPI.GetProcessHeaps(0, null);
            IntPtr[] aHeaps = new IntPtr[cHeaps];
            HeapAPI.GetProcessHeaps(cHeaps, aHeaps);
            return aHeaps;
        }
        struct  HeapInfo
        {
            public int Index;
            public int Items;
            public long Size;
            public long cbData;
            /// <summary>
            /// Index is left out of equality and of the hash, matching the change test in Dump.
            /// </summary>
            public bool Equals(HeapInfo other)
            {
                return Items == other.Items && Size == other.Size && cbData == other.cbData;
            }

            public override bool Equals(Object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return obj is HeapInfo && Equals((HeapInfo)obj);
            }

            public override int GetHashCode()
            {
                return ((Items * 397) ^ Size.GetHashCode()) * 397 ^ cbData.GetHashCode();
            }

            public static bool operator ==(HeapInfo left, HeapInfo right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(HeapInfo left, HeapInfo right)
            {
                return !left.Equals(right);
            }

            public HeapInfo(int index, int items, long size)
            {
                Index = index;
                Items = items;
                Size = size;
                cbData = 0;
            }
        }
    }
}
