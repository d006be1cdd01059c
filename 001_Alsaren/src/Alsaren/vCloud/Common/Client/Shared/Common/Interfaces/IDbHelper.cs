using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Local stogare helper
    /// </summary>
    public interface IDbHelper : IDisposable
    {
        /// <summary>
        /// On storage initialized
        /// </summary>
        void OnInitialize(String dbPath);

        /// <summary>
        /// Create table async
        /// </summary>
        void CreateTable<T>();

        /// <summary>
        /// Query list data.
        /// </summary>
        List<T> Query<T>(string query, params object[] args) where T : class, ILocalDbStorage;

        /// <summary>
        /// Execute query
        /// </summary>
        int Execute(string query, params object[] args);

        /// <summary>
        /// Store model
        /// </summary>
        void Store<T>(T model) where T : class,IStorage;

        /// <summary>
        /// Store many models.
        /// </summary>
        void StoreMany<T>(IList<T> models) where T : class,IStorage;

        /// <summary>
        /// Delete a model by id
        /// </summary>
        void Delete<T>(string id) where T : class, IStorage;

        /// <summary>
        /// Delete model
        /// </summary>
        void Delete<T>(T model) where T : class,IStorage;

        /// <summary>
        /// Delete models
        /// </summary>
        void DeleteMany<T>(IEnumerable<string> ids) where T : class, IStorage;

        /// <summary>
        /// Get model
        /// </summary>
        T Get<T>(Expression<Func<T, bool>> func) where T : class,IStorage;

        /// <summary>
        /// Get model
        /// </summary>
        T Get<T>(string id) where T : class,IStorage;

        /// <summary>
        /// Get many
        /// </summary>
        IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class,IStorage;

        /// <summary>
        /// Get many
        /// </summary>
        IEnumerable<T> GetMany<T>(int startIndex, int count) where T : class, IStorage;

        /// <summary>
        /// Get all models
        /// </summary>
        IEnumerable<T> GetAll<T>() where T : class,IStorage;

        /// <summary>
        /// Delete models by func expression
        /// </summary>
        void Delete<T>(Expression<Func<T, bool>> func) where T : class, IStorage;
    }
}
