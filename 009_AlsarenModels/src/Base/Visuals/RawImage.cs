/*
 * Turns bitmaps announced by registered render managers into PinnedImage entries, one per render
 * manager and owner, and exposes them as a notifying list. BitmapInitialized events are queued and
 * applied as one batch, either by a delayed action or at the start of the next render request. A
 * batch removes images for empty regions, reuses images of matching size and creates the rest
 * through the abstract factory methods. Each render request then hands the frame to UpdateImage
 * for the owner's image. Origin changes move images in place, and TryStopRender unhooks a manager
 * once a slave image has been drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Alsaren.DataManager.Processing;
using Alsaren.DataManager.Render;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Times;
namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// RawImage
    /// </summary>
    public abstract class RawImage : IRawImage
    {
        #region Events and Fields

        /// <summary>
        /// For each registered manager, maps each owner id to its pinned image. A manager stays a
        /// key here from RegisterSource until UnregisterSource, including while it is stopped.
        /// </summary>
        private readonly Dictionary<IRenderManager, Dictionary<IVisualizer, PinnedImage>> _renderManagers;
        private readonly NotificationList<IPinnedImage> _images;
        private IVisual _visual;
        /// <summary>
        /// Set after a slave image is updated in RenderManagerOnRenderRequested. It is cleared by
        /// each batched initialization, by UnregisterSource and by a successful TryStopRender.
        /// </summary>
        private bool _canStopRender;

        protected static readonly bool DebugFreezing;
        #endregion


        #region Properties

        public IReadableList<IPinnedImage> PinnedImages
        {
            get
            {
                return _images;
            }
        }
        public event EventHandler<CollectionChangedArgs<IPinnedImage>> PinnedImagesChanged;
        public event EventHandler<RenderEventArgs> Render;

        #endregion

        #region Ctor

        public RawImage()
        {
            _images = new NotificationList<IPinnedImage>(OnImagesCollectionChanged, 4);
            _renderManagers = new Dictionary<IRenderManager, Dictionary<IVisualizer, PinnedImage>>();


            // GarbageInitialize runs through this delayed action. Each queued initialization calls
            // BeginInvoke on it and InitializeIf cancels it, so the batch runs after the delay
            // unless a render request applies it first.
            _delayAction = ServiceManager.CurrentDispatcher.CreateDelayAction(2000, VDispatcherPriority.Render,
                GarbageInitialize, null, null);
        }



        #endregion


        /// <summary>
        /// The RenderRegion of this visual is subtracted when image positions are computed, so it
        /// must be registered before any bitmap is initialized or moved.
        /// </summary>
        void IRawImage.RegisterLayoutHost(IRawImageContainer visual)
        {
            _visual = (IVisual)visual;
        }


        protected virtual void OnPinnedImagesChanged(CollectionChangedArgs<IPinnedImage> e)
        {
            var handler = PinnedImagesChanged;
            if (handler != null) handler(this, e);
        }

        public void RegisterSource(IRenderManager renderManager, bool downloadOnly = false)
        {
            // A duplicate registration is logged and ignored. With downloadOnly, only
            // RenderFinished is hooked, so the manager's dictionary stays empty and it never gets
            // images or render updates.
            if (renderManager == null) throw new ArgumentNullException("renderManager");
            if (_renderManagers.ContainsKey(renderManager))
            {
                Logger.WriteLineWarning("Render manager has already been registered.");
                return;
            }
            if (!downloadOnly)
            {
                renderManager.BitmapInitialized += RenderManagerOnBitmapInitialized;
                renderManager.BitmapRenderOrigoChanged += OnRenderManagerBitmapRenderOrigoChanged;
                renderManager.RenderRequested += RenderManagerOnRenderRequested;
                renderManager.BitmapOwnerUnregistered += OnImageOwnerUnregistered;
            }

            renderManager.RenderFinished += RenderManagerOnRenderFinished;

            _renderManagers.Add(renderManager, new Dictionary<IVisualizer, PinnedImage>());
        }
        /// <summary>
        /// Update locks taken on images whose origin moved; they are released at the start of the
        /// next render request.
        /// </summary>
        private readonly HashSet<IDisposable> _changeLocks = new HashSet<IDisposable>();
        /// <summary>
        /// Managers stopped by TryStopRender; they no longer deliver render requests here, so no
        /// update lock is taken for their images.
        /// </summary>
        private readonly HashSet<IRenderManager> _stoppedManagers = new HashSet<IRenderManager>();

        private void OnRenderManagerBitmapRenderOrigoChanged(object sender, BitmapInitializeEventArgs e)
        {
            Dictionary<IVisualizer, PinnedImage> pairs;
            if (_renderManagers.TryGetValue((IRenderManager)sender, out pairs))
            {
                PinnedImage image;
                if (pairs.TryGetValue(e.OwnerId, out image))
                {
                    //尺寸不同，那么就会触发initialized事件
                    IImageSource imgSource = image.ImageSource;
                    if (imgSource != null && imgSource.Size == new IntSize(e.Region.Width, e.Region.Height))
                    {
                        // The position is the region corner plus the render origin minus the
                        // visual's render region: region X 10, origin X 5 and render region X 3
                        // give X 12.
                        var hx = new DPoint(e.Region.X + e.RenderOrigo.X - _visual.RenderRegion.X,
                            e.Region.Y + e.RenderOrigo.Y - _visual.RenderRegion.Y);

                        if (image.RenderTopLeft != hx)
                        {
                            // A stopped manager sends no later render request that could release a
                            // lock, so its images are moved without one.
                            if (!_stoppedManagers.Contains((IRenderManager)sender))
                            {
                                lock (_changeLocks)
                                {
                                    _changeLocks.Add(image.LockOnUpdating());
                                }
                            }

                            image.RenderTopLeft = hx;
                        }
                    }
                }
            }
        }
        protected abstract void UpdateImage(IRenderManager renderManager, PinnedImage image, BitmapInfo source,
            bool isCBIFusion, int checkGray);

        private void OnImageOwnerUnregistered(object sender, BitmapOwnerUnregisterEventArgs e)
        {

        }

        protected virtual void RenderManagerOnRenderFinished(object sender, EventArgs e)
        {
            // Forwards the frame's process manager through Render, unless a subclass's CanRender
            // refuses it.
            if (!CanRender())
            {
                Logger.WriteLineInfo("RawImage::OnRender. ignore render.");
                return;
            }
            var handler = Render;
            if (handler != null)
            {
                handler(this, new RenderEventArgs(((IRenderManager)sender).ProcessManager));
            }
        }

        private void RenderManagerOnRenderRequested(object sender, RenderRequestEventArgs e)
        {
            if (!CanRender())
            {
                Logger.WriteLineInfo("RawImage::OnRender. ignore render.");
                return;
            }
            var source = e.Bitmap;
            //用户触发了界面布局，dispatcher会优先绘制界面，会导致跳帧。
            //所有DM数据到下一帧到来的时候就会冲掉正在绘制界面（按照layout Render的指令图片还是原来的大小），
            //然后设置size，此时ItemSource还没有建立，但是异常的是改变ItemSource之前还是会尝试绘制。
            //因此必须考虑 OwnerId 为空的时候忽略，尺寸一致的情况不处理，不一致则直接重新分配。
            //以上修改还容易出现死锁
            if (source.OwnerId == null)
            {
                return;
            }

            // Count is read outside the lock as a quick check. The locks are copied and cleared
            // under the lock and disposed outside it, before the pause check, so pending position
            // changes are released even when this frame is skipped.
            if (_changeLocks.Count > 0)
            {
                IDisposable[] disposables;
                lock (_changeLocks)
                {
                    disposables = _changeLocks.ToArray();
                    _changeLocks.Clear();
                }
                foreach (var disposable in disposables)
                {
                    disposable.Dispose();
                }
            }

            var renderManager = (IRenderManager)sender;

            var visualRenderPause = renderManager.VisualRenderPause;
            // A pause check is made only when the manager has a pause object and the frame time is
            // valid. A refused frame is dropped without updating any image.
            if (visualRenderPause != null && !source.LastFrameTime.IsError())
            {
                var canRender = visualRenderPause.CanRender(source.OwnerId, (double)source.LastFrameTime);

                if (!canRender)
                {
                    Logger.ForceWriteLineIf(DebugFreezing, "RawImage: Ignore render immediately after user freeze. frame time:{0}.",
                        source.LastFrameTime);
                    return;
                }
            }

            //在重新绑定的动画中，如果dm数据比较频密，就经常会有两帧数据及其后续布局渲染使自己饿死，永远不会执行到布局中的bindData.
            //使用跳出的方式来保证一些布局优先执行？布局执行限制在 visual instance 中。
            InitializeIf();

            if (_visual != null && _visual.Manager != null && _visual.Manager.ScanImage != null)
            {
                //似乎应该只发生一次，应该 update。
                _visual.Manager.ScanImage.VisualRendered(_visual);
            }

            PinnedImage image;

            // Queued initializations were applied synchronously by InitializeIf above, so this
            // lookup sees images created or replaced in that batch. An owner with no image yet is
            // skipped.
            bool exist = _renderManagers[renderManager].TryGetValue(source.OwnerId, out image);

            if (exist)
            {
                UpdateImage(renderManager, image, source, renderManager.IsCBIFusion(), renderManager.CheckGray);
                // Once a slave image has received a frame, TryStopRender may detach the manager.
                if (image.IsSlave) _canStopRender = true;
            }
        }
        private readonly IDelayAction _delayAction;
        /// <summary>
        /// 收到新的 RenderManagerOnBitmapInitialized 会重置 Timer，
        /// 在 Thumbnail 启用的情况初始化主屏比旧的方式慢（旧的seek后86ms后；新的平均消耗Update380 布局647ms 的时间，总共约1S 之后才有主屏扫描图)；
        /// 然而这个延时之后剩下的时间里， Update 的动作比旧的方式还少 320 次，布局少 183 次，耗时1.6S。
        /// </summary>
        private void GarbageInitialize()
        {
            // Delay-action callback: applies whatever initializations are still queued when no
            // render request has done so.
            Logger.ForceWriteLine("RawImage:[{0}].GarbageInitialize", GetHashCode());
            InitializeIf();
        }
        private void InitializeIf()
        {
            // Holding the queue lock keeps new initializations out while the batch runs.
            // Cancelling the delayed action stops it from running again for events already handled
            // here.
            lock (_pendingInitializers)
            {
                _delayAction.Cancel();//保留这一行以后，在拖到某处后单机中键，实际上主要是横向，不拖动就没有这个现象了。
                if (_pendingInitializers.Count > 0)
                {
                    var sw = new CpuClock();

                    _tobeRemoved.Clear();
                    _added.Clear();
                    // Collection-change notifications are batched under this lock while the queued
                    // events run in arrival order and fill _tobeRemoved and _added.
                    using (_images.LockOnCollectionChanged())
                    {
                        for (var i = 0; i < _pendingInitializers.Count; i++)
                        {
                            var pair = _pendingInitializers[i];

                            ExecuteRenderManagerOnBitmapInitialized(pair.Key, pair.Value);
                        }

                        if (_tobeRemoved.Count > 0 || _added.Count > 0)
                        {
                            // An image that is both added and removed in one batch, such as one
                            // created and then emptied by a later event, is dropped from both
                            // lists and never enters the collection.
                            for (int i = _tobeRemoved.Count - 1; i >= 0; i--)
                            {
                                if (_added.Contains(_tobeRemoved[i]))
                                {
                                    _added.Remove(_tobeRemoved[i]);
                                    _tobeRemoved.RemoveAt(i);
                                }
                            }
                        }


                        if (_tobeRemoved.Count > 0 || _added.Count > 0)
                        {
                            // Removed images are disposed if they implement IDisposable. Images
                            // reused by another owner were already taken out of _tobeRemoved.
                            foreach (PinnedImage pinnedImage in _tobeRemoved)
                            {
                                _images.Remove(pinnedImage);
                                var disposable = pinnedImage as IDisposable;
                                if (disposable != null)
                                {
                                    disposable.Dispose();
                                }
                            }

                            foreach (PinnedImage pinnedImage in _added)
                            {
                                _images.Add(pinnedImage);
                            }
                        }
                        else
                        {
                            // With no additions or removals, a change event with null arguments is
                            // still raised, since reused images may have received new bitmaps or
                            // positions through ResetValue.
                            OnImagesCollectionChanged(this, new CollectionChangedArgs<IPinnedImage>(null, null));
                        }

                    }
                    _pendingInitializers.Clear();
                    // The lists are cleared only at the start of the next batch, so the counts
                    // logged here belong to this batch.
                    Logger.ForceWriteLine("RawImage:[{0}].PendingInitialize, removed:{1}, added:{2}, spent: {3:F3} ms", GetHashCode(), _tobeRemoved.Count, _added.Count,
                        sw.TotalMilliSeconds);
                }
            }
        }

        private void RenderManagerOnBitmapInitialized(object sender, BitmapInitializeEventArgs e)
        {

            lock (_pendingInitializers)
            {
                // Each event is only queued and calls BeginInvoke on the delayed action; the real
                // work happens in InitializeIf.
                _pendingInitializers.Add(new KeyValuePair<object, BitmapInitializeEventArgs>(sender, e));
                _delayAction.BeginInvoke();
            }

        }

        private List<PinnedImage> _added = new List<PinnedImage>();
        private List<PinnedImage> _tobeRemoved = new List<PinnedImage>();
        private List<KeyValuePair<object, BitmapInitializeEventArgs>> _pendingInitializers =
            new List<KeyValuePair<object, BitmapInitializeEventArgs>>();
        private PinnedImage Pick(List<PinnedImage> cache, IntSize newSize)
        {
            // Returns the first cached image whose bitmap has exactly the requested size, skipping
            // null images or bitmaps; returns null when none matches.
            for (var i = 0; i < cache.Count; i++)
            {
                var holder = cache[i];
                var bm = holder?.ImageSource;
                if (bm != null)
                {
                    if (bm.Size == newSize)
                    {
                        return holder;
                    }
                }
            }
            return null;
        }
        private void ExecuteRenderManagerOnBitmapInitialized(object sender, BitmapInitializeEventArgs e)
        {
            Dictionary<IVisualizer, PinnedImage> pairs;
            // Events from a manager unregistered after queuing are ignored.
            if (!_renderManagers.TryGetValue((IRenderManager)sender, out pairs))
            {
                return;
            }

            _canStopRender = false;

            // An empty region ends the owner's image: the image is queued for removal and the
            // owner's mapping is dropped.
            if (e.Region.IsEmpty)
            {
                PinnedImage image;
                if (pairs.TryGetValue(e.OwnerId, out image))
                {
                    _tobeRemoved.Add(image);
                }
                pairs.Remove(e.OwnerId);
            }
            else
            {
                PinnedImage image;

                //在Sweep 模式频繁切换的时候容易导致图像看不到，这个原因可能是多重的，
                //但是通过查看发现，_image.ImagePath 的Visibility 会long 为空，因此可以确定是界面未更新的问题。
                //为此这里用IsSlave来作为优先复用属性。
                pairs.TryGetValue(e.OwnerId, out image);
                //否则，从Picked 里面属于该类型的图片，复用它并更新信号
                var newSize = new IntSize(e.Region.Width, e.Region.Height);
                // Without an image for this owner, one already queued for removal in this batch is
                // reused if its bitmap size matches. An example is another owner's 640x480 image
                // freed by an earlier event.
                if (image == null)
                {
                    image = Pick(_tobeRemoved, newSize);
                }
                IImageSource bitmap = null;

                if (image != null)
                {
                    if (image.ImageSource != null)
                    {
                        IntSize newSizeOld = image.ImageSource.Size;
                        // Only a same-size bitmap is reused, after EraseImage clears it. On
                        // success the image is taken back from removal; on failure it is queued
                        // for removal and a fresh image is created.
                        if (newSize == newSizeOld)
                        {
                            //现在暴露的问题：
                            //（1）笔记本不界面闪烁，分辨率低，释放图片资源不及时，释放没有被回收的资源大概10M，从2014 年发现，一直改不掉的内存问题。
                            //（2）在Field Tilt很高时候，可能会偶尔部分图像显示异常，这时候调整灵敏度就好了（客户调整灵敏度）、旧方式则不会。
                            bitmap = image.ImageSource;
                            //清理以便复用
                            var result = EraseImage(bitmap);
                            if (!result)
                            {
                                Logger.WriteLineError("Reuse cache failed.");
                                bitmap = null;
                                //释放它
                                if (!_tobeRemoved.Contains(image))
                                {
                                    _tobeRemoved.Add(image);
                                }
                                image = null;
                            }
                            else
                            {
                                _tobeRemoved.Remove(image);
                            }
                        }
                    }
                }

                // Reached when no bitmap could be reused. A new bitmap of the region's size is
                // created, and an existing image of another size keeps its object but gets this
                // bitmap through ResetValue.
                if (bitmap == null)
                {
                    bitmap = CreateBitmap(newSize.Width, newSize.Height);
                }

                var renderOrigo = new DPoint(e.Region.X + e.RenderOrigo.X - _visual.RenderRegion.X,
                    e.Region.Y + e.RenderOrigo.Y - _visual.RenderRegion.Y);

                if (image == null)
                {
                    image = CreatePinnedImage(bitmap, renderOrigo, e.IsSlave, e.IsZoomReference);
                    _added.Add(image);
                }
                else
                {
                    image.ResetValue(bitmap, renderOrigo, e.IsSlave, e.IsZoomReference);
                }

                // The owner now maps to the new or reset image, replacing any earlier entry.
                pairs[e.OwnerId] = image;
            }
        }

        /// <summary>
        /// Subclasses supply the pinned image, bitmap creation, bitmap clearing and per-frame
        /// drawing. When EraseImage returns false, the batch creates a new bitmap instead of
        /// reusing the old one.
        /// </summary>
        protected abstract PinnedImage CreatePinnedImage(IImageSource bitmap, DPoint renderTopLeft, bool eIsSlave, bool zoomReference);

        protected abstract IImageSource CreateBitmap(int newSizeWidth, int newSizeHeight);

        protected abstract bool EraseImage(IImageSource bitmap);


        public void UnregisterSource(IRenderManager renderManager)
        {

            Dictionary<IVisualizer, PinnedImage> pairs;
            // Unhooks every handler and forgets the manager, including its stopped state. It then
            // disposes and removes all of the manager's images in one batched collection change.
            // An unknown manager only logs a warning.
            var contains = _renderManagers.TryGetValue(renderManager, out pairs);
            if (contains)
            {
                renderManager.BitmapInitialized -= RenderManagerOnBitmapInitialized;
                renderManager.BitmapRenderOrigoChanged -= OnRenderManagerBitmapRenderOrigoChanged;

                renderManager.RenderRequested -= RenderManagerOnRenderRequested;
                renderManager.RenderFinished -= RenderManagerOnRenderFinished;

                renderManager.BitmapOwnerUnregistered -= OnImageOwnerUnregistered;
                _renderManagers.Remove(renderManager);
                _stoppedManagers.Remove(renderManager);


                using (_images.LockOnCollectionChanged())
                {
                    foreach (PinnedImage image in pairs.Values)
                    {
                        var disposable = image as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                        _images.Remove(image);
                    }
                }
            }
            else
            {
                Logger.WriteLineWarning("Render manager has not register.");
            }
            _canStopRender = false;

        }

        public bool TryStopRender(IRenderManager renderManager)
        {
            // Returns false unless a slave image has been updated since the last initialization
            // batch or unregistration, and also when the manager has no images.
            if (!_canStopRender)
                return false;

            Dictionary<IVisualizer, PinnedImage> pairs;
            if (_renderManagers.TryGetValue(renderManager, out pairs))
            {
                if (pairs.Count > 0)
                {
                    // BitmapRenderOrigoChanged stays hooked and the manager stays registered. Its
                    // images therefore remain and can still be moved, but they get no more frames
                    // or initializations.
                    renderManager.BitmapInitialized -= RenderManagerOnBitmapInitialized;
                    renderManager.BitmapOwnerUnregistered -= OnImageOwnerUnregistered;

                    renderManager.RenderRequested -= RenderManagerOnRenderRequested;
                    renderManager.RenderFinished -= RenderManagerOnRenderFinished;
                    _stoppedManagers.Add(renderManager);
                    _canStopRender = false;
                    return true;
                }
            }
            return false;
        }

        private void OnImagesCollectionChanged(object sender, CollectionChangedArgs<IPinnedImage> e)
        {
            OnPinnedImagesChanged(e);
        }

        /// <summary>
        /// Subclasses can override this to drop render requests and render-finished notifications.
        /// </summary>
        protected virtual bool CanRender()
        {
            return true;
        }

    }

}
