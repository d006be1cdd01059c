/*
 * Numeric helpers and native-memory buffers. Math2 offers rounding, sign and random helpers, plus
 * deep equality that compares arrays element by element. NativeArray owns a block from an
 * ISharedMemory heap, allocated in the constructor or Resize and freed in Dispose. Static counters
 * and an optional map of allocation stack traces track live arrays for leak hunting.
 * PerformanceTimer measures elapsed wall-clock time in a chosen unit, and RecordNativeArray adds
 * cloning of a NativeArray's bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Alsaren.DataManager.Memory;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Utilities
{
    public class Math2
    {
        public const float RandMax = (float) short.MaxValue;

        /// <summary>
        /// Moves halves away from zero and then truncates. For example, 2.5 gives 3, -2.5 gives -3
        /// and 2.4 gives 2.
        /// </summary>
        public static int Round(double value)
        {
            var offset = value >= 0 ? 0.5 : -0.5;
            return (int) (value + offset);
        }

        /// <summary>
        /// Returns -1 for true and 1 for false, for use as a sign factor.
        /// </summary>
        public static double ToReverted(bool value)
        {
            return value ? -1 : 1;
        }

        /// <summary>
        /// Returns a value in [0, 1) from a Random instance created on each call.
        /// </summary>
        public static float Random()
        {
            var random = new Random();
            return (float) random.NextDouble();
        }

        /// <summary>
        /// Expects a non-null comparedValue, which the public overload ensures. A null value never
        /// matches.
        /// </summary>
        private static bool ArrayAwareEquals(byte[] value, byte[] comparedValue)
        {
            if (value == null)
            {
                return false;
            }

            if (value.Length != comparedValue.Length)
            {
                return false;
            }

            for (var i = 0; i < value.Length; ++i)
            {
                if (value[i] != comparedValue[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// If comparedValue is a byte[], only a byte[] value can match, compared byte by byte. Two
        /// other arrays match when their lengths agree and each element pair matches by this same
        /// method, so nested arrays compare deeply. For example, int[]{1,2} equals another
        /// int[]{1,2} but not int[]{1,2,3}. Anything else falls to object.Equals, so two nulls are
        /// equal.
        /// </summary>
        public static bool ArrayAwareEquals(object value, object comparedValue)
        {
            var v2 = comparedValue as byte[];
            if (v2 != null)
            {
                return ArrayAwareEquals(value as byte[], v2);
            }

            var equals = true;
            var valueA = value as Array;
            var comparedValueA = comparedValue as Array;

            if (valueA != null && comparedValueA != null)
            {
                if (valueA.Length != comparedValueA.Length)
                {
                    equals = false;
                }
                else
                {
                    for (var i = 0; i < valueA.Length; ++i)
                    {
                        if (!ArrayAwareEquals(valueA.GetValue(i), comparedValueA.GetValue(i)))
                        {
                            equals = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                equals = Equals(comparedValue, value);
            }
            return equals;
        }
    }

    /// <summary>
    /// Owns size bytes from an ISharedMemory heap. The block is reached through Start, the indexer
    /// and Address, and is released by Dispose.
    /// </summary>
    public class NativeArray:IDisposable
    {
        private long _size;
        private IntPtr _ptr;
        private unsafe byte* _rawAddress;
        const bool DebugNativeArray = false;

        /// <summary>
        /// Every array built with the one-argument constructor shares this heap. Stack tracking
        /// starts from the DebugLog/NativeArrayStack setting.
        /// </summary>
        static NativeArray()
        {
            _memory = SharedMemoryFactory.Create("NativeArray");

            _trackAllocationStack = ResourceManager.GetValue<bool>("DebugLog", "NativeArrayStack", false);
        }
        private static ISharedMemory _memory;
        private ISharedMemory _myMemory;

        public NativeArray(long size)
            : this(size, _memory)
        {
            
        }

        /// <summary>
        /// Starts at 1, rises on each construction and falls once per first disposal, so it runs
        /// one above the number of undisposed arrays.
        /// </summary>
        private static volatile int _nativeArrayCounter = 1;
        private static volatile int _lastNativeArrayCounter = 0;

        /// <summary>
        /// Logs every recorded allocation stack with its count, cutting stacks seen once to 500
        /// characters. It then resets every count to 1, so the next dump shows as repeats only the
        /// stacks that allocated again in between.
        /// </summary>
        public static void DumpDelta()
        {
            Logger.ForceWriteLine("NativeArray.DumpDelta,Total: {0}", _nativeArrayCounter);
            lock (((ICollection)_stacks).SyncRoot)
            {
                foreach (var pair in _stacks)
                {
                    if (pair.Value > 1)
                    {
                        Logger.ForceWriteLine("Repeat counter:{0} Stack:\r\n{1}", pair.Value, pair.Key);
                    }
                    else
                    {
                        var key = pair.Key;
                        Logger.ForceWriteLine("Repeat counter:{0} Stack:\r\n{1}", pair.Value,
                            key.Substring(0, Math.Min(500, key.Length)));
                    }
                }

                foreach (var item in new List<string>(_stacks.Keys))
                {
                    _stacks[item] = 1;
                }
            }
        }
        public unsafe NativeArray(long size, ISharedMemory memory)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size", "size must not be negative");
            }
            if (memory == null)
            {
                throw new ArgumentNullException("memory");
            }

            // Once the counter reaches 1000, stack tracking turns on and is never switched off
            // again.
            _nativeArrayCounter++;
            if (_nativeArrayCounter >= 1000)
            {
                _trackAllocationStack = true;
            }
            // Each distinct stack text keys a count of arrays allocated from it; Dispose
            // decrements that count and removes the entry at zero.
            if (_trackAllocationStack)
            {
                _stack = new StackTrace(true);
                lock (((ICollection)_stacks).SyncRoot)
                {
                    _stackText = _stack.ToString();

                    int counter;
                    _stacks.TryGetValue(_stackText, out counter);
                    _stacks[_stackText] = counter + 1;
                }
            }

            _size = size;
            _myMemory = memory;
            // A zero size allocates nothing and leaves Start as IntPtr.Zero.
            if (size > 0)
            {
                _ptr = _myMemory.Allocate(size);
                _rawAddress = (byte*) _ptr.ToPointer();

                MonitorIf(true);
            }
        }

        public void VerifyHeap(string callerName)
        {
            _myMemory.VerifyHeap(Start, Length, callerName);
        }

        /// <summary>
        /// Logs when the counter has moved at least 50 from the last logged value while it is 200
        /// or below, or at least 20 once above 200. For example, after a log at 150, the next comes
        /// at 200 or 100. After such a log, a heap using more than 102,400,000 bytes is dumped.
        /// </summary>
        private void MonitorIf(bool allocate)
        {
            if ((_nativeArrayCounter <= 200 && Math.Abs(_nativeArrayCounter - _lastNativeArrayCounter) >= 50) ||
                (_nativeArrayCounter > 200 && Math.Abs(_nativeArrayCounter - _lastNativeArrayCounter) >= 20))
            {
                _lastNativeArrayCounter = _nativeArrayCounter;
                Logger.ForceWriteLine("NativeArray.MonitorIf({0}), Total: {1}", allocate, _nativeArrayCounter);

                if (_myMemory.Heap.UsedSize > 100L*1024000)
                {
                    _myMemory.Dump();
                }
            }
        }

        public long Length
        {
            get { return _size; }
        }

        /// <summary>
        /// Old contents are not kept: the block is freed and a new one allocated. Resizing to 0
        /// calls Dispose, which also marks the array disposed and lowers the counter.
        /// </summary>
        public unsafe void Resize(long newSize)
        {
            if (_size != newSize)
            {
                if (newSize == 0)
                {
                    Dispose();
                }
                else
                {
                    if (_size == 0)
                    {
                        _ptr = _myMemory.Allocate(newSize);
                    }
                    else
                    {
                        _myMemory.Free(_ptr, _size);
                        _ptr = _myMemory.Allocate(newSize);
                    }

                    MonitorIf(true);
                    _rawAddress = (byte*) _ptr.ToPointer();
                }

                _size = newSize;
            }
        }

        public IntPtr Start { get { return _ptr; } }

        /// <summary>
        /// The byte at the given offset from Start.
        /// </summary>
        public unsafe byte this[long index]
        {
            // No bounds check is made, so index must lie in 0..Length-1. On an empty or disposed
            // array the pointer is null.
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }

        /// <summary>
        /// The address of the byte at the given offset from Start.
        /// </summary>
        public unsafe IntPtr Address(long offset)
        {
            return new IntPtr(_rawAddress + offset);
        }

        private bool _disposed = false;
        private static Dictionary<string, int> _stacks = new Dictionary<string, int>();

        private static bool _trackAllocationStack = false;

        // Hold object allocation stack to tracking memory leaking
        private StackTrace _stack;
        //just a fast clone of "_stack"
        private string _stackText;

        /// <summary>
        /// Freeing is skipped when nothing is allocated. The stack bookkeeping and the counter
        /// decrement run only on the first call, so later calls change nothing more.
        /// </summary>
        public unsafe void Dispose()
        {
            if (_ptr != IntPtr.Zero)
            {
                _myMemory.Free(_ptr, _size);
                _ptr = IntPtr.Zero;
                _rawAddress = null;
                _size = 0;

                MonitorIf(false);
            }
            if (!_disposed)
            {
                _disposed = true;
                if (_stack != null)
                {
                    lock (((ICollection)_stacks).SyncRoot)
                    {
                        int counter;
                        if (_stacks.TryGetValue(_stackText, out counter))
                        {
                            counter--;
                            if (counter == 0)
                            {
                                _stacks.Remove(_stackText);
                            }
                            else
                            {
                                _stacks[_stackText] = counter;
                            }
                        }
                        _stack = null;
                    }
                }
                _nativeArrayCounter--;
            }
        }
    }


    /// <summary>
    /// Wall-clock timer based on DateTime.Now. Stop stores only the span since the last Start, so a
    /// later Start and Stop replace that span rather than add to it.
    /// </summary>
    public class PerformanceTimer
    {
        private DateTime _startTime;
        private bool _running;
        private TimeSpan _lastInterval;

        /// <summary>
        /// Each member's value is its number of units per second. The exception is Unchanged, which
        /// Reset treats as keeping the current unit.
        /// </summary>
        public enum ResolutionEnum 
        { 
            Unchanged = 0,
            Second = 1, 
            MilliSecond = 1000,
            US = 1000000,
            Ticks = 10000000, 
        }
        private ResolutionEnum _resolution;

        public ResolutionEnum Resolution
        {
            get { return _resolution; }
        }

        /// <summary>
        /// Passing Unchanged here leaves the unit unset, and TotalDouble then throws
        /// InvalidOperationException.
        /// </summary>
        public PerformanceTimer(ResolutionEnum resolution, bool autoStart = false)
        {
            Reset(resolution, autoStart);
        }

        /// <summary>
        /// Adds the running span to the stored one while started. For example, 1.5 s reads 1500 in
        /// MilliSecond and 1,500,000 in US.
        /// </summary>
        public double TotalDouble()
        {
            var tol = _lastInterval;
            if (_running)
            {
                tol += DateTime.Now - _startTime;

            }
            switch (_resolution)
            {
                case ResolutionEnum.Second:
                    return tol.TotalSeconds;

                case ResolutionEnum.MilliSecond:
                    return tol.TotalMilliseconds;

                case ResolutionEnum.Ticks:
                    return tol.TotalSeconds * 10000000;

                case ResolutionEnum.US:
                    return tol.TotalSeconds * 1000000;

                default:
                    throw new InvalidOperationException();
            }
        }

        public void Reset(bool autostart = false)
        {
            Reset(ResolutionEnum.Unchanged, autostart);
        }

        public void Reset(ResolutionEnum resolution, bool autostart = false)
        {
            if (resolution != ResolutionEnum.Unchanged)
            {
                _resolution = resolution;
            }
            _running = false;
            _lastInterval = new TimeSpan();

            if (autostart)
            {
                Start();
            }
        }

        public void Start()
        {
            _startTime = DateTime.Now;
            _running = true;
        }

        public void Stop()
        {
            _lastInterval = DateTime.Now - _startTime;
            _running = false;
        }
    }

    public class RecordNativeArray : NativeArray, ILargeElement, ICloneable
    {
        public RecordNativeArray(long size)
            : base(size)
        {
        }

        public RecordNativeArray(long size, ISharedMemory memory)
            : base(size, memory)
        {
        }

        /// <summary>
        /// The copy is allocated from the default shared heap, whatever heap the source uses, and
        /// gets the same length and bytes.
        /// </summary>
        public object Clone()
        {
            var newArray = new RecordNativeArray(Length);
            NativeMemory.Copy(newArray.Start, Start, Length);
            return newArray;
        }

        public void Free()
        {
            Dispose();
        }
    }
}
