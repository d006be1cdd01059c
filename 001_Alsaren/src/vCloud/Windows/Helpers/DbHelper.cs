/*
 * Wraps a SQLite.Net connection to store, look up and delete records that implement IStorage,
 * keyed by their string Id. OnInitialize must run first, because every other member uses the
 * connection it opens; Dispose closes that connection. Writes are upserts. Store checks a single
 * Id, while StoreMany splits a list into batches of MaxRecordCount and StoreModels sorts each
 * batch into updates and inserts. Reads either go through LINQ on Table<T> or load the whole
 * table, as the paging overload of GetMany does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net;
using SQLite.Net.Interop;
using SQLite.Net.Platform.Win32;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Helpers
{
    public class DbHelper : IDbHelper
    {
        private SQLiteConnection _connection;
        /// <summary>
        /// Must be positive. StoreMany advances by this amount, so with zero a non-empty list would
        /// never end the loop.
        /// </summary>
        public int MaxRecordCount = 800;

        public void OnInitialize(string dbPath)
        {
            var platform = new SQLitePlatformWin32();
            _connection = new SQLiteConnection(platform, dbPath)
            {
                ColumnInformationProvider = new ColumnInformationProvider()
            };
        }

        public int Execute(string query, params object[] args)
        {
            return _connection.Execute(query, args);
        }

        public void CreateTable<T>()
        {
            _connection.CreateTable<T>();
        }

        public List<T> Query<T>(string query, params object[] args)
            where T : class, ILocalDbStorage
        {
            return _connection.Query<T>(query, args);
        }

        public void Store<T>(T model)
            where T : class, IStorage
        {
            // Looks for a row with the same Id, inserts when none exists, and otherwise overwrites
            // the stored row with model's values.
            var firstModel = _connection.Table<T>().FirstOrDefault(m => m.Id == model.Id);
            if (firstModel == null)
            {
                _connection.Insert(model, typeof(T));
            }
            else
            {
                _connection.Update(model, typeof(T));
            }
        }

        public void StoreMany<T>(IList<T> models)
            where T : class, IStorage
        {
            var index = 0;
            // The do/while takes the first batch before Count is tested, so an empty list runs
            // once, finds nothing and stores nothing. Example with 1700 models and the default
            // 800: the batches cover 0–799, 800–1599 and 1600–1699, and then index 2400 ends the
            // loop.
            do
            {
                var ms = models.Skip(index).Take(MaxRecordCount).ToList();
                if (ms.Any())
                {
                    StoreModels(ms);
                }

                index += MaxRecordCount;
            } while (models.Count > index);
            
        }

        private void StoreModels<T>(IList<T> models)
            where T : class, IStorage
        {
            // The Ids of this batch that already have rows decide the split. Those models go to
            // UpdateAll, and the rest, found by Except, go to InsertAll.
            var ids = models.Select(m => m.Id);
            var existingIds = _connection.Table<T>()
                .Where(m => ids.Contains(m.Id))
                .Select(m => m.Id);
            var modelsToUpdate = models.Where(m => existingIds.Contains(m.Id)).ToList();
            var modelsToInsert = models.Except(modelsToUpdate).ToList();
            if (modelsToUpdate.Any())
            {
                _connection.UpdateAll(modelsToUpdate);
            }

            if (modelsToInsert.Any())
            {
                _connection.InsertAll(modelsToInsert);
            }
        }

        public void Delete<T>(string id)
            where T : class, IStorage
        {
            // Deletes through a predicate on Id, so an id with no row deletes nothing.
            _connection.Table<T>().Delete(x => x.Id == id);
        }

        public void Delete<T>(T model)
            where T : class, IStorage
        {
            // Deletes by the primary key of model.
            _connection.Delete(model);
        }

        public void Delete<T>(System.Linq.Expressions.Expression<Func<T, bool>> func)
            where T : class, IStorage
        {
            _connection.Table<T>().Delete(func);
        }

        public void DeleteMany<T>(IEnumerable<string> ids)
            where T : class, IStorage
        {
            // Removes all rows whose Id appears in ids in one call.
            _connection.Table<T>().Delete(x => ids.Contains(x.Id));
        }

        public T Get<T>(System.Linq.Expressions.Expression<Func<T, bool>> func)
            where T : class, IStorage
        {
            return _connection.Find(func);
        }

        public T Get<T>(string id)
            where T : class, IStorage
        {
            // Find looks the row up by primary key, which here is the string id.
            return _connection.Find<T>(id);
        }

        public IEnumerable<T> GetMany<T>(System.Linq.Expressions.Expression<Func<T, bool>> func)
            where T : class, IStorage
        {
            return _connection.Table<T>().Where(func).ToList();
        }

        public IEnumerable<T> GetMany<T>(int startIndex, int count) where T : class, IStorage
        {
            // Paging happens in memory after the whole table is loaded. Example: with 10 rows,
            // startIndex 8 and count 5 give rows 8 and 9, while startIndex 10 or more gives an
            // empty list.
            var models = GetAll<T>().ToList();
            if (!models.Any())
            {
                return new List<T>();
            }

            if (models.Count <= startIndex)
            {
                return new List<T>();
            }

            return models.Skip(startIndex).Take(count).ToList();
        }

        public IEnumerable<T> GetAll<T>()
            where T : class, IStorage
        {
            return _connection.Table<T>().ToList();
        }

        public void Dispose()
        {
            // Does nothing when OnInitialize never ran.
            if (_connection != null)
            {
                _connection.Close();
                _connection.Dispose();
            }
        }
    }
}
