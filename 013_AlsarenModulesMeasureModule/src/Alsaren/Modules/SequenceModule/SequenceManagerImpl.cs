/*
 * Keeps the ordered list of adorner entries, with the newest or most recently edited entry last,
 * and drops entries whose adorners disappear from the image. PostInitialize subscribes to the
 * adorner changes of every current visual and its areas and resubscribes whenever the image
 * content changes; a removed entry is offered to DeleteAdornerEntryRequest listeners and dropped
 * unless they cancel. Clear and DelelteLastEntry first raise their own events, whose handlers take
 * adorners off the image, with the breaker paused so those removals are not processed a second
 * time. Changes to the list are re-raised as EntriesCollectinChanged.
 */
namespace Alsaren.Modules.SequenceModule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Models.Base.VisualAreas;
    using Alsaren.Models.Base.Utilities;
    using Alsaren.Modules.RenderModule;

    /// <summary>
    /// 对Sequence做集中管理
    /// </summary>
    public class SequenceManagerImpl : ISequenceManager, IPostInitialize
    {
        /// <summary>
        /// 用于标识在touch panel中删除等操作时不触发相应的callback
        /// </summary>
        private readonly ProcessingBreaker _breaker = new ProcessingBreaker();

        /// <summary>
        /// sequence entries
        /// </summary>
        private readonly NotificationList<IAdornerEntry> _entries;
        /// <summary>
        /// The visuals currently subscribed to, kept so the handlers can be detached from exactly
        /// those when the image content changes.
        /// </summary>
        private readonly List<IVisual> _lastVisuals = new List<IVisual>();

        private IScanImage _scanImage;

        /// <summary>
        /// 一般情况在下面事件中清空所添加的Sequence entry
        /// </summary>
        public event EventHandler ClearEntries;

        /// <summary>
        /// Occurs when a annotation is ready for deletion (when it is removed from a visual).
        /// In this event cancelling is possible, meaning that the item will not be removed from the sequence.
        /// </summary>
        public event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteAdornerEntryRequest;

        /// <summary>
        /// 被删除条目之前触发
        /// </summary>
        public event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteLastEntryRequest;

        /// <summary>
        /// Occurs when the collection of entries (sequence) changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<IAdornerEntry>> EntriesCollectinChanged;

        /// <summary>
        /// Gets all entries filler has been applied to.
        /// </summary>
        public IReadableList<IAdornerEntry> Entries
        {
            get
            {
                return _entries;
            }
        }

        public SequenceManagerImpl()
        {
            // CollectionChangedCallback is handed to the list and forwards its changes as
            // EntriesCollectinChanged.
            _entries = new NotificationList<IAdornerEntry>(CollectionChangedCallback, 4);
        }

        /// <summary>
        /// ClearEntries is raised before the list is emptied so handlers can still read Entries, as
        /// CommentManagerImpl does; the paused breaker makes OnAdornerCollectionChanged ignore the
        /// adorners those handlers remove. Replayed adorners are cleared through the render service
        /// when one is registered.
        /// </summary>
        public void Clear()
        {
            using (_breaker.PauseProcessing())
            {
                OnClearEntries();
                _entries.Clear();

                IRenderService renderService = ServiceManager.Instance.GetService<IRenderService>();
                if (renderService != null)
                {
                    renderService.ClearReplayedAdorners();
                }
            }
        }

        /// <summary>
        /// Does nothing on an empty list; otherwise offers the last entry to DeleteLastEntryRequest
        /// handlers, which may take its adorner off the image and may set Cancel to keep the entry.
        /// </summary>
        public void DelelteLastEntry()
        {
            int index = _entries.Count - 1;
            if (index < 0)
            {
                return;
            }

            using (_breaker.PauseProcessing())
            {
                var e = new CancelNotifyEventArgs<IAdornerEntry>(_entries[index]) { Cancel = false };
                OnDeleteLastEntryRequest(e);

                if (!e.Cancel)
                {
                    _entries.RemoveAt(index);
                }
            }
        }

        protected virtual void OnDeleteAdornerEntryRequest(CancelNotifyEventArgs<IAdornerEntry> e)
        {
            EventHandler<CancelNotifyEventArgs<IAdornerEntry>> handler = DeleteAdornerEntryRequest;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// 添加sequence entry
        /// </summary>
        public void AddEntry(IAdornerEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            _entries.Add(entry);
        }

        /// <summary>
        /// remove sequence entry
        /// </summary>
        public void RemoveEntry(IAdornerEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            _entries.Remove(entry);
        }

        /// <summary>
        /// 编辑entry
        /// </summary>
        public void EditEntry(IAdornerEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            // An entry that is already last stays put; any other is moved to the end, e.g. entries
            // A, B, C with B edited become A, C, B, making B the next one DelelteLastEntry
            // removes. An entry not in the list is only logged.
            if (_entries.Count > 0 && _entries[_entries.Count - 1] == entry)
            {
                return;
            }

            int index = _entries.IndexOf(entry);
            if (index == -1)
            {
                Logger.WriteLineError(String.Format("SequenceManagerImpl.EditEntry, item:{0} not found.", entry));
                return;
            }

            using (_entries.LockOnCollectionChanged())
            {
                _entries.RemoveAt(index);
                _entries.Add(entry);
            }
        }

        /// <summary>
        /// 实现于 <see cref="IPostInitialize"/>.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            _scanImage.ImageAreaContentChanged += OnImageAreaContentChanged;
            // Called once directly to subscribe to the visuals present at start; the handler reads
            // none of its arguments.
            OnImageAreaContentChanged(null, new CollectionChangedArgs<ReferenceAreaEnum>(null, new[] { ReferenceAreaEnum.A }));
        }

        private void OnImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            // Detaches from the previous visuals before attaching to the current ones, so a visual
            // kept across changes is not subscribed twice.
            foreach (IVisual visual in _lastVisuals)
            {
                visual.AdornersChanged -= OnAdornerCollectionChanged;
                visual.VisualAreasChanged -= OnVisualAreasChanged;
                foreach (IVisualArea area in visual.VisualAreas)
                {
                    area.AdornerCollectionChanged -= OnAdornerCollectionChanged;
                }
            }

            _lastVisuals.Clear();
            _lastVisuals.AddRange(_scanImage.CurrentVisuals.Values);
            foreach (IVisual visual in _lastVisuals)
            {
                // Adorner changes on the visual itself and on each of its areas all go to the same
                // handler.
                visual.AdornersChanged += OnAdornerCollectionChanged;
                visual.VisualAreasChanged += OnVisualAreasChanged;
                foreach (IVisualArea visualArea in visual.VisualAreas)
                {
                    visualArea.AdornerCollectionChanged += OnAdornerCollectionChanged;
                }
            }
        }

        private void OnVisualAreasChanged(object sender, CollectionChangedArgs<IVisualArea> e)
        {
            // Keeps per-area subscriptions in step as areas are removed from or added to a visual.
            foreach (IVisualArea area in e.RemovedItems)
            {
                area.AdornerCollectionChanged -= OnAdornerCollectionChanged;
            }

            foreach (IVisualArea area in e.AddedItems)
            {
                area.AdornerCollectionChanged += OnAdornerCollectionChanged;
            }
        }

        private void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            // Skipped while the breaker is paused by Clear or DelelteLastEntry, and while the scan
            // image is moving adorners, so those removals drop no entries.
            if (!_breaker.Paused)
            {
                IScanImage scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                if (scanImage.MovingAdorners)
                {
                    return;
                }

                // Only removed adorners that are entries count; added adorners are ignored, as
                // entries join the list through AddEntry.
                foreach (IAdornerEntry entry in e.RemovedItems.OfType<IAdornerEntry>())
                {
                    var arg = new CancelNotifyEventArgs<IAdornerEntry>(entry);
                    OnDeleteAdornerEntryRequest(arg);
                    if (!arg.Cancel)
                    {
                        _entries.Remove(entry);
                    }
                }
            }
        }

        /// <summary>
        /// 集合变化信息
        /// </summary>
        private void CollectionChangedCallback(object sender, CollectionChangedArgs<IAdornerEntry> e)
        {
            OnEntriesCollectinChanged(e);
        }

        protected virtual void OnEntriesCollectinChanged(CollectionChangedArgs<IAdornerEntry> e)
        {
            EventHandler<CollectionChangedArgs<IAdornerEntry>> handler = EntriesCollectinChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDeleteLastEntryRequest(CancelNotifyEventArgs<IAdornerEntry> e)
        {
            EventHandler<CancelNotifyEventArgs<IAdornerEntry>> handler = DeleteLastEntryRequest;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnClearEntries()
        {
            EventHandler handler = ClearEntries;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
