// Stand-in for SQLite.Net's connection: the client's DbHelper opens one database file through it
// and stores models whose key the client's column information provider names. Each model type is
// one table named after the type, one column per public read/write property of a storable type;
// rows go through Microsoft.Data.Sqlite. Tables are read whole and filtered in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnection : IDisposable
    {
        private readonly SqliteConnection _store;

        /// <summary>
        /// The platform is only kept and never used. The file is opened through
        /// Microsoft.Data.Sqlite, where SQLite.Net drives native SQLite through the platform.
        /// </summary>
        public SQLiteConnection(ISQLitePlatform platform, string databasePath)
        {
            Platform = platform;
            _store = new SqliteConnection($"Data Source={databasePath}");
            _store.Open();
        }

        public ISQLitePlatform Platform { get; }

        public IColumnInformationProvider ColumnInformationProvider { get; set; }

        private static bool IsStorable(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private PropertyInfo[] Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsStorable(p.PropertyType)).ToArray();
        }

        private PropertyInfo Key(Type type)
        {
            return Columns(type).FirstOrDefault(p => ColumnInformationProvider != null && ColumnInformationProvider.IsPK(p));
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(Guid)) return "varchar";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return "float";
            if (type == typeof(byte[])) return "blob";
            return "integer";
        }

        private static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Enum e: return Convert.ToInt64(e);
                case DateTime d: return d.Ticks;
                case Guid g: return g.ToString();
                case bool b: return b ? 1 : 0;
                default: return value;
            }
        }

        private static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value));
            if (type == typeof(DateTime)) return new DateTime(Convert.ToInt64(value));
            if (type == typeof(Guid)) return Guid.Parse((string)value);
            if (type == typeof(bool)) return Convert.ToInt64(value) != 0;
            if (type == typeof(byte[]) || type == typeof(string)) return value is string || value is byte[] ? value : Convert.ToString(value);
            return Convert.ChangeType(value, type);
        }

        private SqliteCommand Command(string sql, object[] args)
        {
            // SQLite.Net binds each ? in turn: they become ?1, ?2, … here.
            var numbered = new StringBuilder();
            var index = 0;
            var quote = '\0';
            foreach (var c in sql)
            {
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '?')
                {
                    numbered.Append("?" + ++index);
                    continue;
                }
                numbered.Append(c);
            }
            var command = _store.CreateCommand();
            command.CommandText = numbered.ToString();
            var values = args ?? new object[0];
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("?" + (i + 1), ToDb(values[i]));
            }
            return command;
        }

        public void CreateTable<T>()
        {
            var type = typeof(T);
            var key = Key(type);
            var columns = Columns(type).Select(p => $"\"{p.Name}\" {SqlType(p.PropertyType)}{(p == key ? " primary key not null" : string.Empty)}");
            // The table is always named after the type in this stub. SQLite.Net would take the
            // name from a [Table] attribute when one is given.
            Execute($"create table if not exists \"{type.Name}\" ({string.Join(", ", columns)})");
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var command = Command($"pragma table_info(\"{type.Name}\")", null))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    existing.Add(reader.GetString(1));
                }
            }
            // A property added since the table was made gets its column.
            foreach (var column in Columns(type).Where(p => !existing.Contains(p.Name)))
            {
                Execute($"alter table \"{type.Name}\" add column \"{column.Name}\" {SqlType(column.PropertyType)}");
            }
        }

        public int Execute(string query, params object[] args)
        {
            using (var command = Command(query, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        public List<T> Query<T>(string query, params object[] args) where T : class
        {
            var type = typeof(T);
            var columns = Columns(type).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            var rows = new List<T>();
            using (var command = Command(query, args))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = (T)Activator.CreateInstance(type, true);
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        if (columns.TryGetValue(reader.GetName(i), out var column))
                        {
                            column.SetValue(row, FromDb(reader.GetValue(i), column.PropertyType));
                        }
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        public TableQuery<T> Table<T>() where T : class
        {
            return new TableQuery<T>(this, null);
        }

        internal List<T> ReadAll<T>() where T : class
        {
            return Query<T>($"select * from \"{typeof(T).Name}\"");
        }

        public T Find<T>(object primaryKey) where T : class
        {
            var key = KeyOf(typeof(T));
            return Query<T>($"select * from \"{typeof(T).Name}\" where \"{key.Name}\" = ?", primaryKey).FirstOrDefault();
        }

        public T Find<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return Table<T>().Where(predicate).FirstOrDefault();
        }

        private PropertyInfo KeyOf(Type type)
        {
            return Key(type) ?? throw new NotSupportedException($"Cannot find a primary key of {type.Name}");
        }

        /// <summary>
        /// No autoincrement key is read back into the model after the insert, unlike SQLite.Net.
        /// </summary>
        public int Insert(object model, Type type)
        {
            var columns = Columns(type);
            var sql = $"insert into \"{type.Name}\" ({string.Join(", ", columns.Select(p => $"\"{p.Name}\""))}) values ({string.Join(", ", columns.Select(p => "?"))})";
            return Execute(sql, columns.Select(p => p.GetValue(model)).ToArray());
        }

        public int Update(object model, Type type)
        {
            var key = KeyOf(type);
            var columns = Columns(type).Where(p => p != key).ToArray();
            var sql = $"update \"{type.Name}\" set {string.Join(", ", columns.Select(p => $"\"{p.Name}\" = ?"))} where \"{key.Name}\" = ?";
            return Execute(sql, columns.Select(p => p.GetValue(model)).Concat(new[] { key.GetValue(model) }).ToArray());
        }

        public int InsertAll(IEnumerable models)
        {
            return InTransaction(models, Insert);
        }

        public int UpdateAll(IEnumerable models)
        {
            return InTransaction(models, Update);
        }

        private int InTransaction(IEnumerable models, Func<object, Type, int> store)
        {
            var count = 0;
            using (var transaction = _store.BeginTransaction())
            {
                foreach (var model in models)
                {
                    count += store(model, model.GetType());
                }
                transaction.Commit();
            }
            return count;
        }

        public int Delete(object model)
        {
            var type = model.GetType();
            var key = KeyOf(type);
            return Execute($"delete from \"{type.Name}\" where \"{key.Name}\" = ?", key.GetValue(model));
        }

        public void Close()
        {
            _store.Close();
        }

        public void Dispose()
        {
            _store.Dispose();
        }
    }

    /// <summary>
    /// A table read through its connection, narrowed by the predicates given to Where.
    /// </summary>
    public class TableQuery<T> : IEnumerable<T> where T : class
    {
        private readonly SQLiteConnection _connection;
        private readonly Func<T, bool> _predicate;

        internal TableQuery(SQLiteConnection connection, Func<T, bool> predicate)
        {
            _connection = connection;
            _predicate = predicate;
        }

        /// <summary>
        /// Predicates run in memory over the whole table in this stub. SQLite.Net turns them into
        /// the SQL where clause.
        /// </summary>
        public TableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            var added = predicate.Compile();
            var before = _predicate;
            return new TableQuery<T>(_connection, before == null ? added : m => before(m) && added(m));
        }

        public int Delete(Expression<Func<T, bool>> predicate)
        {
            var rows = Where(predicate).ToList();
            foreach (var row in rows)
            {
                _connection.Delete(row);
            }
            return rows.Count;
        }

        public IEnumerator<T> GetEnumerator()
        {
            IEnumerable<T> rows = _connection.ReadAll<T>();
            return (_predicate == null ? rows : rows.Where(_predicate)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Tells which member of a stored model is its key.
    /// </summary>
    public interface IColumnInformationProvider
    {
        bool IsPK(MemberInfo member);
    }
}

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.Win32
{
    /// <summary>
    /// The Windows platform object the connection is opened with.
    /// </summary>
    public class SQLitePlatformWin32 : ISQLitePlatform
    {
    }
}
