/*
 * Declares local storage tied to an AccountId. IStorage models are stored, fetched and deleted one
 * at a time, in batches, or by a predicate expression. Raw query strings with positional arguments
 * go through Execute, or through Query, which is typed to ILocalDbStorage. It also exposes the
 * account's profile config and the profile of the last login, and loads data before the main page
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface ILocalDataManager : IClientManager, ILoadDataBeforeShowMainPageManager
    {
        AccountProfileConfig AccountProfileConfig { get; }

        AccountProfile ProfileOfLastLogin { get; }

        String AccountId { get; }

        int Execute(string query, params object[] args);

        /// <summary>单个存储 或者更新</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        void Store<T>(T model) where T : class, IStorage;

        //批量存储 或者更新
        void StoreMany<T>(IList<T> models) where T : class, IStorage;

        void Delete<T>(T model) where T : class, IStorage;

        //通过ID 删除
        void Delete<T>(string id) where T : class, IStorage;

        //通过表达式进行删除
        void Delete<T>(Expression<Func<T, bool>> func) where T : class, IStorage;

        T Get<T>(string id) where T : class, IStorage;

        /// <summary>
        /// The one stored T (a setting kept once per account); null when none is stored.
        /// </summary>
        T Get<T>() where T : class, IStorage;

        IEnumerable<T> GetAll<T>() where T : class, IStorage;

        /// <summary>用于Group</summary>
        IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IStorage;

        /// <summary>用于Group</summary>

        /// <param name="ids"></param>
        void DeleteMany<T>(IList<string> ids) where T : class, IStorage;

        /// <summary>用于Group</summary>
        void DeleteMany<T>(IEnumerable<T> models) where T : class, IStorage;

        void DeleteAll<T>() where T : class, IStorage;

        /// <summary>
        /// Constrained to ILocalDbStorage, unlike the other generic members, which take IStorage.
        /// </summary>
        List<T> Query<T>(String query, params Object[] args) where T : class, ILocalDbStorage;
    }
}
