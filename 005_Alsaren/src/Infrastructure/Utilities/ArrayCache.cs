/*
 * Pools large value-type arrays by exact length so callers can reuse them instead of allocating.
 * Rent hands out a cached or new array and records it in a bill of outstanding arrays. Return
 * moves a billed array into the per-length cache, while Take removes it from the bill so the
 * caller keeps it for good. Arrays shorter than the threshold bypass the pool entirely.
 * ReleaseCache empties the cache but keeps the bill, so arrays still out can be returned
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Times;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

namespace Alsaren.Infrastructure.Utilities
{
    public static class ArrayCache
    {
        /// <summary>
        /// Shared pools, one per element type; each reads its threshold and debug flag from
        /// ResourceManager when the class is first used.
        /// </summary>
        public static ArrayCache<byte> Byte = new ArrayCache<byte>();
        public static ArrayCache<UInt16> UShort = new ArrayCache<UInt16>();
        public static ArrayCache<UInt32> UInt = new ArrayCache<UInt32>();
        public static ArrayCache<Int32> Int = new ArrayCache<Int32>();
        public static ArrayCache<Double> Double = new ArrayCache<Double>();

        /// <summary>
        /// Clears every shared pool's cached arrays; arrays currently rented stay billed.
        /// </summary>
        public static void ReleaseCache()
        {
            Byte.ReleaseCache();
            UShort.ReleaseCache();
            UInt.ReleaseCache();
            Int.ReleaseCache();
            Double.ReleaseCache();
        }
    }

    public class ArrayCache<T> where T : struct
    {
        /// <summary>
        /// Casts to Int32, so lengths above Int32.MaxValue wrap to negative in the default
        /// unchecked context.
        /// </summary>
        public T[] Rent(UInt32 length)
        {
            return Rent((int)length);
        }

        object _sync = new object();
        /// <summary>
        /// Cached arrays grouped by exact length; a request is served only from the list for that
        /// same length.
        /// </summary>
        Dictionary<Int32, List<T[]>> _cache = new Dictionary<int, List<T[]>>();
        /// <summary>
        /// Arrays rented from the pool and not yet returned or taken; membership uses reference
        /// equality and a linear scan.
        /// </summary>
        List<T[]> _bill = new List<T[]>();

        /// <summary>
        /// 循环利用大数组，用于功能用一下就没掉的图像处理类数组。
        /// Bill：统一array的借出和归还
        /// Cache：字典结构，按照长度保存归还的数组。
        /// </summary>
        int _itemsInCache = 0;
        /// <summary>
        /// Counts elements, not bytes; the last values record what the cache held at the previous
        /// status log.
        /// </summary>
        long _sizeInCache = 0;
        int _lastItemsInCache = 0;
        long _lastSizeInCache = 0;

        Boolean _debugMe = ResourceManager.GetValue<Boolean>("DebugLog", "DebugArrayCache", false);
        Int32 _arrayCacheMinThreshold = -1;

        public ArrayCache()
        {
            // The configured value, 768 by default, is divided by the element size, giving a
            // threshold of 768 elements for byte and 96 for Double. A negative result disables
            // pooling.
            _arrayCacheMinThreshold = ResourceManager.GetValue<int>("ArrayCache", "ArrayCacheMinThreshold", 256 * 3) / Marshal.SizeOf(typeof(T));
        }

        public void ReleaseCache()
        {
            double ts = CpuClock.Current;
            lock (this._sync)
            {
                this._cache.Clear();
                this._lastItemsInCache = this._itemsInCache = 0;
                this._lastSizeInCache = this._sizeInCache = 0;
            }
            // Logs when the clear took 5 ms or more, or always in debug mode.
            Logger.ForceWriteLineIf(1000 * (CpuClock.Current - ts) >= 5 || _debugMe, @"ArrayCache<{0}>.Status(After ReleaseCache): array in bills:{1}. spent:{2:F1} ms", typeof(T).Name, _bill.Count, 1000 * (CpuClock.Current - ts));
        }


        public T[] Rent(Int32 length)
        {
            // Short arrays are allocated fresh and never billed, so a later Return of them gives
            // true and does nothing.
            if (_arrayCacheMinThreshold < 0 || length < _arrayCacheMinThreshold)
            {
                return new T[length];
            }

            lock (_sync)
            {
                // Logs status when the cache has changed by 20 or more arrays or 1024000 or more
                // elements since the last log. It also logs in debug mode, or whenever the cache
                // holds over 100 arrays.
                if (Math.Abs(_itemsInCache - _lastItemsInCache) >= 20 || Math.Abs(_sizeInCache - _lastSizeInCache) >= 1024000 || _debugMe || _itemsInCache > 100)
                {
                    Logger.ForceWriteLine(@"ArrayCache<{0}>.Status: items:{1}, size:{2:F1} M, array in bills:{3}", typeof(T).Name, _itemsInCache, _sizeInCache / 1024.0 / 1000.0, _bill.Count);
                    _lastItemsInCache = _itemsInCache;
                    _lastSizeInCache = _sizeInCache;
                }
                List<T[]> cache = null;
                if (_cache.TryGetValue(length, out cache))
                {
                    if (cache.Count > 0)
                    {
                        // Reuses the most recently returned array of this length; its old contents
                        // are not cleared.
                        var result = cache[cache.Count - 1];
                        cache.RemoveAt(cache.Count - 1);
                        // An array in the cache should never also be billed; if it is, this logs,
                        // launches a debugger and still hands it out.
                        if (_bill.Contains(result))
                        {
                            Logger.WriteLineError(@"ArrayCache.Rent, error happens. Already rent by someone. <0x{0:X8}>, len:{1}", result.GetHashCode(), length);
                            Debugger.Launch();
                        }
                        _bill.Add(result);
                        _itemsInCache--;
                        _sizeInCache -= result.Length;
                        Logger.ForceWriteLineIf(_debugMe, @"ArrayCache.Rent1<0x{0:X8}>, len:{1}", result.GetHashCode(), length);
                        return result;
                    }
                    else
                    {
                        // Removes an empty length list so the dictionary does not keep unused
                        // keys.
                        _cache.Remove(length);
                    }
                }

                {
                    var result = new T[length];
                    _bill.Add(result);
                    Logger.ForceWriteLineIf(_debugMe, @"ArrayCache.Rent2<0x{0:X8}>, len:{1}", result.GetHashCode(), length);
                    return result;
                }
            }
        }

        /// <summary>
        /// The caller has taken from the byte array from cache, and take back the responsibility to return it .
        /// </summary>
        /// <param name="array">the array caller taken</param>
        /// <returns>False, if caller not using a caching array.</returns>
        public bool Take(T[] array)
        {

            // After a successful Take the array is no longer billed, so a later Return of it gives
            // false and it is never cached.
            if (_arrayCacheMinThreshold < 0 || array.Length < _arrayCacheMinThreshold)
            {
                return false;
            }

            lock (_sync)
            {
                if (!_bill.Contains(array))
                {
                    return false;
                }

                _bill.Remove(array);
                Logger.ForceWriteLineIf(_debugMe, @"ArrayCache.Use<0x{0:X8}>, len:{1}", array.GetHashCode(), array.Length);
                return true;
            }
        }
        /// <summary>
        /// in case: several threads call Return with a same array!!!
        /// </summary>
        public bool Return(T[] array)
        {
            if (_arrayCacheMinThreshold < 0 || array.Length < _arrayCacheMinThreshold)
            {
                return true;
            }

            lock (_sync)
            {
                // Covers a second Return of the same array, including one from another thread,
                // because the first Return already removed it from the bill.
                if (!_bill.Contains(array))
                {
                    return false;
                }

                _bill.Remove(array);
                Logger.ForceWriteLineIf(_debugMe, @"ArrayCache.Return<0x{0:X8}>, len:{1}", array.GetHashCode(), array.Length);

                if (!_cache.ContainsKey(array.Length))
                {
                    var t = new List<T[]>();
                    t.Add(array);
                    _cache[array.Length] = t;
                    _itemsInCache++;
                    _sizeInCache += array.Length;
                    return true;
                }
                else
                {
                    // An extra guard against caching the same array twice.
                    foreach (var item in this._cache[array.Length])
                    {
                        if (item == array)
                        {
                            Logger.ForceWriteLineIf(_debugMe, @"ArrayCache.Return, already exists: <0x{0:X8}>, len:{1}", array.GetHashCode(), array.Length);
                            return false; // prevent return a same array again.
                        }
                    }
                    _cache[array.Length].Add(array);
                    _itemsInCache++;
                    _sizeInCache += array.Length;
                    return true;
                }
            }
        }

        /// <summary>
        /// Recounts from the cache itself instead of the running counters and logs the totals in
        /// elements.
        /// </summary>
        public void Monitor()
        {
            int count = 0, size = 0;
            lock (_sync)
            {
                foreach (var item in _cache.Values)
                {
                    count += item.Count;
                    foreach (var array in item)
                    {
                        size += array.Length;
                    }
                }
            }

            Logger.ForceWriteLine("ByteArrayCache count:{0}, Size:{1}", count, size);
        }
    }

    /// <summary>
    /// Returns the wrapped array to ArrayCache.Byte on Dispose, so use it only with arrays rented
    /// there; a second Dispose does nothing.
    /// </summary>
    public class ArrayLender : IDisposable
    {
        private byte[] _array;
        public ArrayLender(byte[] array)
        {
            _array = array;
        }
        public void Dispose()
        {
            if (_array != null)
            {
                ArrayCache.Byte.Return(_array);
                _array = null;
            }
            GC.SuppressFinalize(this);
        }
    }

}
