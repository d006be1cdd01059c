/*
 * Wraps the platform's database helper for the current account, opening a per-account database
 * file and creating its tables during initialization. Every read, write, raw query and dispose
 * goes through one lock object, so calls from different threads on one instance reach the helper
 * one at a time. Besides the base storage overrides, it adds raw SQL Query and Execute, paged
 * GetMany, bulk DeleteMany and a predicate Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    internal class DbStorage : StorageBase
    {
        /// <summary>
        /// One lock guards every operation, including initialization and Dispose, so no query or
        /// write can overlap the helper being opened or disposed.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Appended to the account id to form the file name; for example, account "42" gives
        /// "42_V1.04.db". Changing this constant points initialization at a different file name.
        /// </summary>
        private const string Version = "_V1.04.db";

        protected override void OnInitialize()
        {
            // With a blank account id, nothing is opened and no tables are created.
            if (!string.IsNullOrWhiteSpace(AccountId))
            {
                lock (_locker)
                {
                    PlatformManager.DbHelper.OnInitialize(Path.Combine(PlatformManager.AccountIdFolder,
                        $"{AccountId}{Version}"));
                    // One CreateTable call per stored model type; a type left off this list gets
                    // no table from this class.
                    PlatformManager.DbHelper.CreateTable<LocalUserAddress>();
                    PlatformManager.DbHelper.CreateTable<LocalGroupAddress>();
                    PlatformManager.DbHelper.CreateTable<LocalChatTable>();
                    PlatformManager.DbHelper.CreateTable<LocalMessage>();
                    PlatformManager.DbHelper.CreateTable<LocalTableMember>();
                    PlatformManager.DbHelper.CreateTable<LocalApplyFriendInfo>();
                    PlatformManager.DbHelper.CreateTable<LocalApplyJoinGroupInfo>();
                    PlatformManager.DbHelper.CreateTable<Remark>();
                    PlatformManager.DbHelper.CreateTable<AccountDetail>();
                    PlatformManager.DbHelper.CreateTable<TerminalInfo>();
                    PlatformManager.DbHelper.CreateTable<OrganizationInfo>();
                    PlatformManager.DbHelper.CreateTable<ExamRecord>();
                    PlatformManager.DbHelper.CreateTable<Feature>();
                    PlatformManager.DbHelper.CreateTable<LocalCourse>();
                    PlatformManager.DbHelper.CreateTable<TeacherInfo>();
                    PlatformManager.DbHelper.CreateTable<Interfaces.Data.VBoxNetWork.VBoxNetWorkData>();
                }
            }
        }

        /// <summary>
        /// Runs caller-written SQL with the given arguments and returns the rows as a list of T.
        /// </summary>
        public List<T> Query<T>(string query, params object[] args) where T : class, ILocalDbStorage
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.Query<T>(query, args);
            }
        }

        /// <summary>
        /// Returns whatever count the helper reports for the statement.
        /// </summary>
        public int Execute(string sql, params object[] args)
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.Execute(sql, args);
            }
        }

        public override void Store<T>(T model)
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.Store(model);
            }
        }

        public override void StoreMany<T>(IList<T> models)
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.StoreMany(models);
            }
        }

        public override void Delete<T>(string id)
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.Delete<T>(id);
            }
        }

        public override void Delete<T>(T model)
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.Delete(model);
            }
        }

        public void DeleteMany<T>(IEnumerable<string> ids) where T : class, IStorage
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.DeleteMany<T>(ids);
            }
        }

        public T Get<T>(Expression<Func<T, bool>> func) where T : class, IStorage
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.Get(func);
            }
        }

        public override void Delete<T>(Expression<Func<T, bool>> func)
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.Delete(func);
            }
        }

        public override T Get<T>(string id)
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.Get<T>(id);
            }
        }

        public override IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func)
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.GetMany(func);
            }
        }

        /// <summary>
        /// Passes the start index and count straight to the helper for paged reads.
        /// </summary>
        public IEnumerable<T> GetMany<T>(int startIndex, int count) where T : class, IStorage
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.GetMany<T>(startIndex, count);
            }
        }

        public override IEnumerable<T> GetAll<T>()
        {
            lock (_locker)
            {
                return PlatformManager.DbHelper.GetAll<T>();
            }
        }

        /// <summary>
        /// Takes the lock so disposal cannot overlap a running query or write.
        /// </summary>
        public void Dispose()
        {
            lock (_locker)
            {
                PlatformManager.DbHelper.Dispose();
            }
        }
    }
}
