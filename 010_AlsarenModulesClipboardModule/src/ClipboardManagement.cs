/*
 * Holds image data for deferred storage, plus small carriers for a store destination, a storage
 * command and conversion inputs. NativeImage keeps a Pbgra32 picture either as a frozen
 * BitmapSource or as raw pixels copied into a buffer borrowed from RawImagePool. The first
 * GetBitmap or Freeze turns the raw pixels into a frozen bitmap and hands the buffer back.
 * RawImagePool is one shared set of reusable byte arrays, sized from configuration, lent out by
 * Get and returned by Free; when every slot is full, the oldest returned buffer is replaced.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule
{
    internal class ExternalStoreDesc
    {
        public NativeImage Image { get; private set; }

        public string DestinationPath { get; private set; }

        public ExternalStoreDesc(NativeImage image, string path)
        {
            Image = image;
            DestinationPath = path;
        }
    }

    /// <summary>
    /// Pairs a replay controller with the ReplayAndCapture flag; both are fixed at construction.
    /// </summary>
    public class AsyncStorageCommand
    {
        public IAsyncReplayController Controller { get; private set; }
        public bool ReplayAndCapture { get; private set; }

        public AsyncStorageCommand(IAsyncReplayController controller, bool replayAndCapture)
        {
            Controller = controller;
            ReplayAndCapture = replayAndCapture;
        }
    }

    /// <summary>
    /// Read-only input for a conversion: the image, its file list, the destination path and a
    /// patient id.
    /// </summary>
    public class ImageConverterFileInfo
    {
        public ClipImageSource Image { get; private set; }

        public IReadableList<string> AllFiles { get; private set; }

        public string TargetFilePath { get; private set; }

        public Guid InitialPatient { get; private set; }

        public ImageConverterFileInfo(ClipImageSource image, IReadableList<string> allFiles, string targetPath, Guid initialPatient)
        {
            Image = image;
            AllFiles = allFiles;
            TargetFilePath = targetPath;
            InitialPatient = initialPatient;
        }
    }

    public class NativeImage
    {
        private readonly byte[] _data;
        private readonly double _dpiX;
        private readonly double _dpiY;
        private bool _freezed;
        private BitmapSource _bitmapSource;
        private IRelayoutImageViewPort _viewPort;
        /// <summary>
        /// Read once from the DebugLog section; when it is set, constructor timings are
        /// force-logged.
        /// </summary>
        private static readonly bool _debugPerformance;

        public int Stride { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        private readonly object _syncRoot = new object();

        static NativeImage()
        {
            _debugPerformance = ResourceManager.GetValue("DebugLog", "StoreImage.Performance", false);
        }

        /// <summary>
        /// Only Pbgra32 is accepted, because the stride and BitmapSource.Create both assume four
        /// bytes per pixel. With freezed set, a frozen clone is kept and no pool buffer is used;
        /// otherwise the pixels are copied into a pooled buffer that may be larger than needed.
        /// </summary>
        public NativeImage(BitmapSource bmp, bool freezed, IRelayoutImageViewPort viewPort = null)
        {
            if (bmp == null) throw new ArgumentNullException("bmp");
            if (bmp.Format != PixelFormats.Pbgra32)
            {
                throw new ArgumentException(string.Format("Only PixelFormats.Pbgra32 is supported, current bmp format is {0}.", bmp.Format));
            }
            var sw = new CpuClock();
            Width = bmp.PixelWidth;
            Height = bmp.PixelHeight;
            _dpiX = bmp.DpiX;
            _dpiY = bmp.DpiY;
            Stride = ToStride(Width);
            _freezed = freezed;
            _viewPort = viewPort;
            if (freezed)
            {
                _bitmapSource = bmp.CloneCurrentValue();
                _bitmapSource.Freeze();
            }
            else
            {
                var sw1 = new CpuClock();
                // For a 1920 by 1080 image the stride is 7,680 bytes and the size is 8,294,400
                // bytes.
                int size = Height * Stride;
                _data = RawImagePool.Instance.Get(size);
                bmp.CopyPixels(_data, Stride, 0);
                if (_debugPerformance)
                {
                    Logger.ForceWriteLine("CopyPixels {0} ms", sw1.TotalMilliSeconds);
                }
            }
            if (_debugPerformance)
            {
                Logger.ForceWriteLine("Create NativeImage {0} ms", sw.TotalMilliSeconds);
            }
        }

        internal static void Prefetch()
        {
            RawImagePool.Instance.Prefetch();
        }

        /// <summary>
        /// Four bytes per pixel with no row padding; a width of 1920 gives 7,680.
        /// </summary>
        private int ToStride(int pixelWidth)
        {
            return pixelWidth * 4;
        }

        /// <summary>
        /// Builds the bitmap if GetBitmap has not already done so, then returns the raw buffer to
        /// the pool. The flag makes repeat calls, and calls on an image created frozen, do nothing.
        /// </summary>
        public void Freeze()
        {
            lock (_syncRoot)
            {
                if (!_freezed)
                {
                    if (_bitmapSource == null)
                    {
                        _bitmapSource = BitmapSource.Create(Width, Height, _dpiX, _dpiY, PixelFormats.Pbgra32, null, _data, Stride);
                        _bitmapSource.Freeze();
                    }
                    RawImagePool.Instance.Free(_data);
                    _freezed = true;
                }
            }
        }

        /// <summary>
        /// Checks the flag once without the lock and again inside it. Freeze is called while the
        /// lock is held, which works because Monitor locks are re-entrant; Freeze finds the bitmap
        /// already built and only releases the buffer.
        /// </summary>
        public BitmapSource GetBitmap()
        {
            if (!_freezed)
            {
                lock (_syncRoot)
                {
                    if (!_freezed)
                    {
                        if (_bitmapSource == null)
                        {
                            _bitmapSource = BitmapSource.Create(Width, Height, _dpiX, _dpiY, PixelFormats.Pbgra32, null, _data, Stride);
                            _bitmapSource.Freeze();
                        }
                        Freeze();
                    }
                }
            }
            return _bitmapSource;
        }

        public IRelayoutImageViewPort GetRelayoutImageViewPort()
        {
            return _viewPort;
        }

        /// <summary>
        /// Each slot holds a buffer tagged with the counter value at the time it was returned; an
        /// empty slot is null. All lending and returning happen under the array's SyncRoot.
        /// </summary>
        private class RawImagePool
        {
            private class PoolItem
            {
                public byte[] Data { get; private set; }

                public uint FreeIndex { get; private set; }

                public PoolItem(byte[] data, uint index)
                {
                    Data = data;
                    FreeIndex = index;
                }
            }

            private readonly PoolItem[] _pool;
            private uint _freeIndex;
            /// <summary>
            /// Always true, so every hit, allocation and recycle is logged at info level.
            /// </summary>
            private static readonly bool Debug = true;

            private static readonly RawImagePool _instance = new RawImagePool();

            private readonly int _prefetchSize;
            private const int PrefetchImageSize = 4320000;

            public static RawImagePool Instance
            {
                get { return _instance; }
            }

            /// <summary>
            /// Reads 'pool size;prefetch count' from the Functions section, with '5;2' as the
            /// default. Each part that parses is raised to at least 1; a part that does not parse
            /// keeps its default, so '8;x' gives 8 slots and a prefetch count of 2.
            /// </summary>
            private RawImagePool()
            {
                int poolSize = 5;
                _prefetchSize = 2;
                string value = ResourceManager.GetValue("Functions", "RawImagePoolSize", "5;2");
                string[] array = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length > 0)
                {
                    int tmpIntValue;
                    if (int.TryParse(array[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out tmpIntValue))
                    {
                        poolSize = Math.Max(1, tmpIntValue);
                    }
                }
                if (array.Length > 1)
                {
                    int tmpValue;
                    if (int.TryParse(array[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out tmpValue))
                    {
                        _prefetchSize = Math.Max(1, tmpValue);
                    }
                }
                _pool = new PoolItem[poolSize];
            }

            public void Prefetch()
            {
                // Prefetch counts above the pool size are capped at the pool size.
                for (int i = 0; i < Math.Min(_prefetchSize, _pool.Length); i++)
                {
                    // Prefetched buffers get stamps 0, 1 and so on, so Free replaces them first
                    // when the pool is full; the counter continues from the last stamp.
                    _freeIndex = (uint)i;
                    _pool[i] = new PoolItem(new byte[PrefetchImageSize], _freeIndex);
                }
            }

            /// <summary>
            /// Lends the first pooled buffer that is at least size bytes long and empties its slot,
            /// so no buffer is lent twice. Buffers of PrefetchImageSize serve requests only up to
            /// that many bytes; the 8,294,400 bytes of a 1920 by 1080 image need a new array, which
            /// is allocated outside the lock.
            /// </summary>
            public byte[] Get(long size)
            {
                lock (_pool.SyncRoot)
                {
                    for (int i = 0; i < _pool.Length; i++)
                    {
                        if (_pool[i] != null && _pool[i].Data.Length >= size)
                        {
                            byte[] r = _pool[i].Data;
                            Logger.WriteLineInfoIf(Debug, "Find a buffer array({0}) at {1}.", size, i);
                            _pool[i] = null;
                            return r;
                        }
                    }
                }
                Logger.WriteLineInfoIf(Debug, "Create a new image array of size:{0}.", size);
                return new byte[size];
            }

            /// <summary>
            /// Stores the buffer in the first empty slot; if no slot is empty, it replaces the slot
            /// with the smallest stamp. For example, with two slots stamped 3 and 5, a returned
            /// buffer gets stamp 6 and takes the slot stamped 3.
            /// </summary>
            public void Free(byte[] item)
            {
                var minValueIndex = 0;
                lock (_pool.SyncRoot)
                {
                    _freeIndex++;
                    for (int i = 0; i < _pool.Length; i++)
                    {
                        if (_pool[i] == null)
                        {
                            _pool[i] = new PoolItem(item, _freeIndex);
                            Logger.WriteLineInfoIf(Debug, "Recycle a image array({0}) to pool({1}). ", item.Length, i);
                            return;
                        }
                        if (_pool[i].FreeIndex < _pool[minValueIndex].FreeIndex)
                        {
                            minValueIndex = i;
                        }
                    }
                    _pool[minValueIndex] = new PoolItem(item, _freeIndex);
                    Logger.WriteLineInfoIf(Debug, "Recycle a image array({0}) to pool({1}). ", item.Length, minValueIndex);
                }
            }
        }
    }
}
