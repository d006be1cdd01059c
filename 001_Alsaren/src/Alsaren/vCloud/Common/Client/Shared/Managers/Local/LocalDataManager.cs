/*
 * Routes the saving, loading and deleting of model objects to a shared database storage, to a file
 * storage chosen by the model's type, or to both, depending on whether the type implements
 * IFileStorage, ILocalDbStorage or both. The constructor makes sure the VCloud folder exists, maps
 * each concrete model type to one of several file storages (many types share one instance), and
 * reads the last login profile. Before the main page is shown, Initialize picks the account
 * folder, publishes it on the platform manager, and then initializes the database and each
 * distinct file storage with the account id. For types kept in both places, reads load the
 * database row first and then pass it to the file storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using ReportTitleInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ReportTitleInfo;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    public class LocalDataManager : ClientManager, ILocalDataManager, ILoadDataBeforeShowMainPageManager, ICacheManager
    {
        #region Private fields

        /// <summary>
        /// Keyed by the exact concrete type, so a subclass or interface type of a mapped model
        /// finds no entry.
        /// </summary>
        private readonly Dictionary<Type, StorageBase> _fileStorages;

        /// <summary>
        /// Serves every ILocalDbStorage type; it gets the account id in Initialize and is disposed
        /// by ClearCache.
        /// </summary>
        private readonly DbStorage _dbStorage;

        private readonly IPlatformManager _platformManager;

        private readonly ILoginManager _loginManager;

        #endregion

        #region Properties

        /// <summary>
        /// Null when the profile config, its item or the last-login profile has not been loaded.
        /// </summary>
        public string AccountId => ProfileOfLastLogin?.AccountId;

        public AccountProfileConfig AccountProfileConfig { get; private set; }

        public AccountProfile ProfileOfLastLogin => AccountProfileConfig?.AccountProfileItem?.ProfileOfLastLogin;

        #endregion

        #region Construct

        public LocalDataManager()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var vCloudFolder = new DirectoryInfo(_platformManager.VCloudFolder);
            // Refresh updates the cached Exists state of the DirectoryInfo after Create.
            if (!vCloudFolder.Exists)
            {
                vCloudFolder.Create();
                vCloudFolder.Refresh();
            }

            //基本存储路径没有改变，只是改变AccountID文件夹下的存储结构
            _dbStorage = new DbStorage();
            // Each instance can back several model types below, which is why Initialize
            // initializes the distinct values only once each.
            var chatStorage = new ChatStorage();
            var examRecordStorage = new ExamRecordStorage();
            var reportStorage = new ReportStorage();
            var termTemplateStorage = new TermTemplateStorage();
            var reportTemplateStorage = new ReportTemplateStorage();
            var accountStorage = new AccountStorage();
            var settingStorage = new SettingStorage();
            var terminalImgStorage = new TerminalImageStorage();
            var courseStorage = new CourseStorage();
            _fileStorages = new Dictionary<Type, StorageBase>
            {
                {typeof (LocalMessage), chatStorage},

                {typeof (ExamData), examRecordStorage},
                {typeof (DownloadedExamDataInfo), examRecordStorage},
                {typeof (ObGraphImage), examRecordStorage},
                {typeof (WorkSheetImage), examRecordStorage},
                {typeof (LocalExamImage), examRecordStorage},

                {typeof (ReportInfo), reportStorage},
                {typeof (UploadInfo), reportStorage},
                {typeof (ReportTitleInfo), reportStorage},
                /*解决医检报告未下载过报告修改后列表刷新后为空问题*/
                {typeof (RemoteImage), reportStorage},

                {typeof (TemplateStorageInfo), termTemplateStorage},

                {typeof (ReportTemplateInfo), reportTemplateStorage},
                {typeof (LogoImage), reportTemplateStorage},
                {typeof (DigitalSignatureImage), reportTemplateStorage},

                {typeof (AccountProfileConfig), accountStorage},

                {typeof (SectionParameters), settingStorage},

                {typeof (ImageDownloadData), chatStorage},
                {typeof (AudioDownloadData), chatStorage},
                {typeof (UserPickedImage), chatStorage},
                {typeof (UserRecordAudio), chatStorage},

                {typeof (ImageData), accountStorage},

                {typeof (LocalChatTable), chatStorage},

                {typeof (TerminalImageData), terminalImgStorage},

                {typeof (CourseImageData), courseStorage},
                {typeof (CourseExtensions), courseStorage}
            };
            // Read through the same Get routing with a file key, before Initialize has given any
            // storage an account id.
            AccountProfileConfig = Get<AccountProfileConfig>("LoginProfile.prof");
        }

        #endregion

        #region ILocalDataManager Members

        /// <summary>
        /// Runs Initialize, which stops early and leaves the storages uninitialized when no account
        /// profile item was loaded.
        /// </summary>
        public void LoadDataBeforeShowMainPage()
        {
            Logger.WriteLineInfo("Begin LocalDataManager OnLogin ");
            Initialize();
            Logger.WriteLineInfo("End LocalDataManager OnLogin ");
        }

        /// <summary>
        /// Only drops the profile reference; the storages are not disposed here.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            AccountProfileConfig = null;
        }

        #endregion

        #region Database Operation

        /// <summary>
        /// Query text and arguments go to the database storage unchanged.
        /// </summary>
        public List<T> Query<T>(string query, params object[] args) where T : class, ILocalDbStorage
            => _dbStorage.Query<T>(query, args);

        public int Execute(string query, params object[] args) => _dbStorage.Execute(query, args);

        #endregion

        #region Public methods

        /// <summary>
        /// The type comes from the runtime model, so a model held as a base type still finds its
        /// map entry. A type that is both kinds is written to its file storage first and then to
        /// the database; an unmapped file type throws before the database write.
        /// </summary>
        public void Store<T>(T model) where T : class, IStorage
        {
            var type = model.GetType();

            //处理不支持的类型，抛出异常
            //文件存储
            if (model is IFileStorage)
            {
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].Store(model);
                }
                else
                {
                    throw new NotSupportedException("Store single storage item failed: Not support storage type.");
                }
            }

            //数据库存储
            if (model is ILocalDbStorage)
            {
                _dbStorage.Store(model);
            }
        }

        /// <summary>
        /// Routing uses the declared T, not each element's runtime type, so the list must be typed
        /// as the exact mapped model type for the file branch to match.
        /// </summary>
        public void StoreMany<T>(IList<T> models) where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].StoreMany(models);
                }
                else
                {
                    throw new NotSupportedException("Store many storage items failed: Not support storage type.");
                }
            }

            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
            {
                //数据库存储
                _dbStorage.StoreMany(models);
            }
        }

        /// <summary>
        /// Same order as Store: file delete first, and an unmapped file type throws before the
        /// database row is touched.
        /// </summary>
        public void Delete<T>(T model) where T : class, IStorage
        {
            var type = model.GetType();

            //处理不支持的类型，抛出异常
            //文件存储
            if (model is IFileStorage)
            {
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].Delete(model);
                }
                else
                {
                    throw new NotSupportedException("Delete single storage item failed: Not support storage type.");
                }
            }

            //数据库存储
            var mode = model as ILocalDbStorage;
            if (mode != null)
            {
                _dbStorage.Delete(mode);
            }
        }

        /// <summary>
        /// Database first, then file; unlike Store, a file type without a map entry is skipped
        /// silently rather than throwing.
        /// </summary>
        public void Delete<T>(string id) where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                _dbStorage.Delete<T>(id);

            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                    _fileStorages[type].Delete<T>(id);
            }
        }

        /// <summary>
        /// The same expression is handed to both storages, each of which decides how to interpret
        /// it.
        /// </summary>
        public void Delete<T>(Expression<Func<T, bool>> func) where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                _dbStorage.Delete(func);

            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                    _fileStorages[type].Delete(func);
            }
        }

        public void DeleteMany<T>(IList<string> ids) where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                _dbStorage.DeleteMany<T>(ids);

            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                    _fileStorages[type].DeleteMany<T>(ids);
            }
        }

        /// <summary>
        /// Each item goes through Delete by its runtime type, so an unmapped file item throws
        /// partway and leaves the earlier items already deleted.
        /// </summary>
        public void DeleteMany<T>(IEnumerable<T> models) where T : class, IStorage
        {
            foreach (var item in models)
            {
                Delete(item);
            }
        }

        /// <summary>
        /// Returns once the file storage has cleared the data, after also clearing the database
        /// rows of a type that is both file and database backed.
        /// </summary>
        public void DeleteAll<T>() where T : class, IStorage
        {
            var type = typeof (T);

            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                {
                    // Database rows of a dual type are cleared inside this branch, and the return
                    // keeps the final check from clearing them a second time.
                    _fileStorages[type].DeleteAll<T>();
                    if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                        _dbStorage.DeleteAll<T>();
                    return;
                }
                else
                {
                    // Thrown before any database rows are cleared.
                    throw new NotSupportedException("Delete single storage item failed: Not support storage type.");
                }
            }

            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                _dbStorage.DeleteAll<T>();
        }

        /// <summary>
        /// For a dual type the database row is fetched first and handed to the file storage, whose
        /// return value replaces it; without a map entry the database row is returned as is. Throws
        /// only for a type that is neither kind, or a file-only type that has no map entry.
        /// </summary>
        public T Get<T>(string id) where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (IFileStorage).IsAssignableFrom(type) && typeof (ILocalDbStorage).IsAssignableFrom(type))
            {
                var result = _dbStorage.Get<T>(id);
                if (_fileStorages.ContainsKey(type))
                    result = _fileStorages[type].Get(result);
                return result;
            }
            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                return _dbStorage.Get<T>(id);
            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                    return _fileStorages[type].Get<T>(id);
            }

            throw new NotSupportedException("Get single storage item failed: Not support storage type.");
        }

        /// <summary>
        /// Returns the first item that GetAll yields, or null when it yields nothing.
        /// </summary>
        public T Get<T>() where T : class, IStorage
        {
            return GetAll<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetAll<T>() where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (IFileStorage).IsAssignableFrom(type) && typeof (ILocalDbStorage).IsAssignableFrom(type))
            {
                // Materialized so each model can be passed to the file storage and the same list
                // returned.
                var result = _dbStorage.GetAll<T>().ToList();
                if (_fileStorages.ContainsKey(type))
                {
                    foreach (var model in result)
                    {
                        // The return value is discarded, so only changes made to the model object
                        // itself reach the caller.
                        _fileStorages[type].Get(model);
                    }
                }
                return result;
            }
            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                return _dbStorage.GetAll<T>();
            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                    return _fileStorages[type].GetAll<T>();
            }

            throw new NotSupportedException("Get all storage items failed: Not support storage type.");
        }

        public IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IStorage
        {
            var type = typeof (T);
            if (typeof (IFileStorage).IsAssignableFrom(type) && typeof (ILocalDbStorage).IsAssignableFrom(type))
            {
                // Same fill-in pattern as GetAll, limited to rows matching the expression.
                var result = _dbStorage.GetMany(func).ToList();
                if (_fileStorages.ContainsKey(type))
                {
                    foreach (var model in result)
                    {
                        _fileStorages[type].Get(model);
                    }
                }
                return result;
            }
            if (typeof (ILocalDbStorage).IsAssignableFrom(type))
                return _dbStorage.GetMany(func).ToList();
            if (typeof (IFileStorage).IsAssignableFrom(type))
            {
                //文件存储
                if (_fileStorages.ContainsKey(type))
                    return _fileStorages[type].GetMany(func).ToList();
            }

            throw new NotSupportedException("Get all storage items failed: Not support storage type.");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Chooses the account folder: when the StorageDisks parameter lists this account, it is
        /// Disk/"Alsaren.VCloud"/AccountId (disk "D:\" and account "42" give
        /// "D:\Alsaren.VCloud\42"); otherwise it is VCloudFolder/AccountId.
        /// </summary>
        private void Initialize()
        {
            var manager = AppManager.Instance.GetManager<ISystemManager>();
            if (AccountProfileConfig.AccountProfileItem == null)
            {
                return;
            }
            string accountIdFolder;
            var storageDisks =
                manager.GetParameter<EnumStorageDiskParametrer>("StorageDisks");
            if (storageDisks != null && storageDisks.StorageDiskInfos.Any())
            {
                //如果机器可以调整存储目录，优选保存到之前的存储目录
                var accountInfo = storageDisks.StorageDiskInfos.FirstOrDefault(x => x.AccountId == AccountId);
                if (accountInfo != null)
                {
                    accountIdFolder = Path.Combine(accountInfo.Disk, "Alsaren.VCloud", AccountId);
                }
                else
                {
                    //否则保存到默认目录
                    accountIdFolder = Path.Combine(_platformManager.VCloudFolder, AccountId);
                }
            }
            else
            {
                //否则保存到默认目录
                accountIdFolder = Path.Combine(_platformManager.VCloudFolder, AccountId);
            }
            // Set before the storages are initialized, because ReportStorage's OnInitialize builds
            // its folder from PlatformManager.AccountIdFolder.
            _platformManager.AccountIdFolder = accountIdFolder;
            if (!Directory.Exists(accountIdFolder))
            {
                Directory.CreateDirectory(accountIdFolder);
            }
            _dbStorage.Initialize(AccountId);

            // Distinct because one storage instance is mapped to many types and should be
            // initialized only once.
            foreach (var item in _fileStorages.Values.Distinct())
            {
                item.Initialize(AccountId);
            }
        }

        /// <summary>
        /// Disposes only the database storage; file storages and the loaded profile stay as they
        /// are.
        /// </summary>
        public void ClearCache()
        {
            _dbStorage.Dispose();
        }
        #endregion
    }
}
