/*
 * Base for the local storages. It fetches the platform manager when it is constructed, records the
 * account id in Initialize, and then runs the subclass's OnInitialize, where subclasses set up
 * their folders. The default members do nothing or return null or an empty list, so a subclass
 * overrides only the operations it supports. The batch methods loop over the single Store and
 * id-based Delete.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Common.Interfaces;
    using System.Linq.Expressions;

    abstract class StorageBase
    {
        /// <summary>
        /// This is fetched in the constructor, so IPlatformManager must already be available from
        /// AppManager when any storage is created.
        /// </summary>
        protected IPlatformManager PlatformManager;

        protected StorageBase()
        {
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }

        public string AccountId { get; private set; }

        public void Initialize(string accountId)
        {
            // AccountId is set before OnInitialize runs, so overrides can rely on it.
            AccountId = accountId;
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }

        public abstract void Store<TModel>(TModel model) where TModel : class, IStorage;

        public virtual void Delete<TModel>(TModel model) where TModel : class, IStorage
        {
        }

        public virtual void Delete<TModel>(string id) where TModel : class, IStorage
        {
        }

        public virtual TModel Get<TModel>(string key) where TModel : class, IStorage
        {
            return null;
        }

        public virtual IEnumerable<TModel> GetAll<TModel>() where TModel : class, IStorage
        {
            return new List<TModel>();
        }

        internal virtual void DeleteAll<TModel>() where TModel : class, IStorage
        {
        }

        public virtual IEnumerable<TModel> GetMany<TModel>(Expression<Func<TModel, bool>> func)
            where TModel : class, IStorage
        {
            return new List<TModel>();
        }

        /// <summary>
        /// Each id goes through Delete&lt;TModel&gt;(string id), so this does nothing in a subclass
        /// that does not override that overload.
        /// </summary>
        public virtual void DeleteMany<TModel>(IList<string> ids) where TModel : class, IStorage
        {
            foreach (var id in ids)
            {
                Delete<TModel>(id);
            }
        }

        /// <summary>
        /// Models are stored one at a time, so an exception stops the loop with the earlier models
        /// already stored.
        /// </summary>
        public virtual void StoreMany<TModel>(IList<TModel> models) where TModel : class, IStorage
        {
            foreach (var model in models)
            {
                Store(model);
            }
        }

        public virtual void Delete<TModel>(Expression<Func<TModel, bool>> func) where TModel : class, IStorage
        {
        }

        /// <summary>
        /// The default returns the given item unchanged.
        /// </summary>
        public virtual TModel Get<TModel>(TModel item) where TModel : class, IStorage
        {
            return item;
        }

        protected void CreateFolderIfNotExist(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// A missing folder yields an empty array, so callers can enumerate the result without
        /// checking for the folder first.
        /// </summary>
        protected FileInfo[] GetFilesByPath(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                return directoryInfo.GetFiles();
            }

            return new FileInfo[] { };
        }
    }
}
