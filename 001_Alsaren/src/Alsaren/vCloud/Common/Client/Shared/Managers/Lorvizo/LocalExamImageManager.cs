/*
 * Keeps an in-memory, change-notifying list of the local exam images for the selected exam record,
 * backed by the local data store. Store writes an image to the store and then to the list. Each
 * change to the list goes through the callback given in the constructor and is raised again as
 * LocalExamImageCollectionChanged. When the exam record manager reports a new selection, the list
 * is replaced with the images queried from the store for that record's Id. Disposal unsubscribes
 * from that manager, and the two cache methods clear the list, one of them also deleting stored
 * images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
    /// <summary>
    /// LocalExamImage管理类
    /// </summary>
    internal class LocalExamImageManager : ClientManager, ILocalExamImageManager
    {
        public event EventHandler<CollectionChangedArgs<LocalExamImage>> LocalExamImageCollectionChanged;

        private NotificationList<LocalExamImage> _localExamImages;
        public INotificationList<LocalExamImage> LocalExamImages
        {
            get { return _localExamImages; }
        }

        //LocalDataManager，用于存储到本地
        private readonly IExamRecordManager _examRecordManager;
        private readonly ILocalDataManager _localDataManager;

        public LocalExamImageManager()
        {
            _localExamImages = new NotificationList<LocalExamImage>(LoalImageCollectionChangedCallback, 4);
            // Both managers come from AppManager, so they must be registered before this manager
            // is built. The subscription below keeps this instance reachable until
            // OnDisposeManagedResource removes it.
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();

            //获取由AppManager提供的ExamRecordManager
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            
            _examRecordManager.SelectedExamRecordChanged += OnSelectedExamRecordChanged;
        }

        /// <summary>
        /// 存储到内存，从体存储不同的是，这一块是用于处理集合事件的,需要上传数据到最新的数据，通过事件的方式完成
        /// </summary>
        /// <param name="localExamImage"></param>
        public void Store(LocalExamImage localExamImage)
        {
            // Writing to the store first means that an exception from the store leaves the
            // in-memory list and its listeners untouched.
            _localDataManager.Store(localExamImage);
            _localExamImages.Add(localExamImage);
        }

        /// <summary>
        /// Must be thread-safe, the ordering state may be changed on executed thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="collectionChangedArgs"></param>
        private void LoalImageCollectionChangedCallback(object sender, CollectionChangedArgs<LocalExamImage> collectionChangedArgs)
        {
            OnLocalExamImageCollectionChanged(collectionChangedArgs);
        }

        /// <summary>
        /// 通过ExamRecordId得到相关的本地图片数据
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        public IEnumerable<LocalExamImage> GetLocalExamImageByExamRecordId(string examRecordId)
        {
            // Results are joined in a fixed order: ObGraphImage matches, then WorkSheetImage
            // matches, then LocalExamImage matches. An Id with no matches yields an empty list,
            // not null.
            var localExamImageCollection = new List<LocalExamImage>();

            //ObGraphImage
            var obGraphImageEnumerable = _localDataManager.GetMany<ObGraphImage>(x => x.ExamRecordId == examRecordId);
            // ToList materialises each query, so Any and AddRange read the same results.
            var obGraphImages = obGraphImageEnumerable.ToList();
            if (obGraphImages.Any())
                localExamImageCollection.AddRange(obGraphImages);

            //Workshot
            var workShotEanumerable = _localDataManager.GetMany<WorkSheetImage>(x => x.ExamRecordId == examRecordId);
            var workShotImages = workShotEanumerable.ToList();
            if (workShotImages.Any())
                localExamImageCollection.AddRange(workShotImages);

            //other
            var otherEanumerable = _localDataManager.GetMany<LocalExamImage>(x => x.ExamRecordId == examRecordId);
            var otherImages = otherEanumerable.ToList();
            if (otherImages.Any())
                localExamImageCollection.AddRange(otherImages);

            //返回
            return localExamImageCollection;
        }

        /// <summary>
        /// 选择的发生变化后的回调函数,当前病历发生变化后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnSelectedExamRecordChanged(object sender, EventArgs eventArgs)
        {
            var examRecord = _examRecordManager.SelectedExamRecord;

            // When the selection is cleared, the list keeps the previous record's images instead
            // of being emptied.
            if (examRecord == null)
                return;

            // The clear and the refill run inside the scope returned by LockOnCollectionChanged,
            // which is disposed when the using block ends, even if the query throws.
            using (_localExamImages.LockOnCollectionChanged())
            {
                _localExamImages.Clear();
                _localExamImages.AddRange(GetLocalExamImageByExamRecordId(examRecord.Id));
            }
        }

        protected virtual void OnLocalExamImageCollectionChanged(CollectionChangedArgs<LocalExamImage> e)
        {
            // Copying the delegate to a local keeps a handler removed on another thread between
            // the null check and the call from causing a null invocation.
            var handler = LocalExamImageCollectionChanged;
            if (handler != null)
                handler(this, e);
        }

        protected override void OnDisposeManagedResource()
        {
            // Removing the handler drops the exam record manager's reference to this instance, so
            // selection changes stop rebuilding its list.
            _examRecordManager.SelectedExamRecordChanged -= OnSelectedExamRecordChanged;
        }

        #region ICacheManager

        public void ClearCache()
        {
            // Only the in-memory list is cleared. Stored images stay and are loaded again on the
            // next selection change.
            _localExamImages.Clear();
        }

        public async Task ClearAllAsync()
        {
            // The clear and the delete run on a thread-pool thread, so collection-change
            // notifications raised by the clear reach their handlers on that thread.
            await Task.Run(() =>
             {
                 _localExamImages.Clear();
                 _localDataManager.DeleteAll<LocalExamImage>();
             });
        }

        #endregion ICacheManager

    }
}
