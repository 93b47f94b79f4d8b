// Stand-in for SQLite.Net-PCL's SQLiteConnection: the members SQLiteDB calls, run for real on
// Microsoft.Data.Sqlite and its bundled native SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLite.Net.Attributes;

namespace SQLite.Net
{
    /// <summary>
    /// One open database file. A table is the class's [Table] name (or its class name); its
    /// columns are the public read/write properties without [Ignore], by property name. Every
    /// call takes one lock, so the connection can be shared between threads.
    /// </summary>
    public class SQLiteConnection
    {
        readonly SqliteConnection connection;
        readonly object gate = new object();
        SqliteTransaction transaction;

        public SQLiteConnection(ISQLitePlatform platform, string databasePath)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString());
            connection.Open();
        }

        /// <summary>
        /// The rows of T's table, read with SQL each time it is enumerated.
        /// </summary>
        public TableQuery<T> Table<T>() where T : new()
        {
            return new TableQuery<T>(this);
        }

        public int CreateTable<T>()
        {
            var map = new TableMapping(typeof(T));
            var columns = map.Columns.Select(c => Quote(c.Name) + " " + SqlType(c.PropertyType) + (c == map.PrimaryKey ? " PRIMARY KEY NOT NULL" : ""));
            return Execute("CREATE TABLE IF NOT EXISTS " + Quote(map.TableName) + " (" + string.Join(", ", columns) + ")");
        }

        public int DropTable<T>()
        {
            return Execute("DROP TABLE IF EXISTS " + Quote(new TableMapping(typeof(T)).TableName));
        }

        public int Insert(object obj)
        {
            return Insert(obj, "");
        }

        public int InsertAll(IEnumerable objects, bool runInTransaction = true)
        {
            return ForAll(objects, runInTransaction, Insert);
        }

        /// <summary>
        /// Inserts each object in one transaction, replacing a stored row with the same key.
        /// </summary>
        public int InsertOrReplaceAll(IEnumerable objects)
        {
            return ForAll(objects, true, obj => Insert(obj, "OR REPLACE "));
        }

        /// <summary>
        /// Writes every column of the row whose primary key is the object's.
        /// </summary>
        public int Update(object obj)
        {
            var map = new TableMapping(obj.GetType());
            var others = map.Columns.Where(c => c != map.PrimaryKey).ToList();
            var values = others.Select(c => c.GetValue(obj)).ToList();
            values.Add(map.KeyOf(obj));
            return Execute("UPDATE " + Quote(map.TableName) + " SET " + string.Join(", ", others.Select(c => Quote(c.Name) + " = ?")) +
                " WHERE " + Quote(map.PrimaryKey.Name) + " = ?", values.ToArray());
        }

        public int UpdateAll(IEnumerable objects, bool runInTransaction = true)
        {
            return ForAll(objects, runInTransaction, Update);
        }

        /// <summary>
        /// Deletes the row whose primary key is the object's.
        /// </summary>
        public int Delete(object obj)
        {
            var map = new TableMapping(obj.GetType());
            object key = map.KeyOf(obj);
            return Execute("DELETE FROM " + Quote(map.TableName) + " WHERE " + Quote(map.PrimaryKey.Name) + " = ?", key);
        }

        public int DeleteAll<T>()
        {
            return Execute("DELETE FROM " + Quote(new TableMapping(typeof(T)).TableName));
        }

        /// <summary>
        /// Runs a statement whose ? marks take args in order, as SQL parameters.
        /// </summary>
        public int Execute(string sql, params object[] args)
        {
            lock (gate)
            {
                using (var command = Command(sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        internal List<T> ReadAll<T>() where T : new()
        {
            var map = new TableMapping(typeof(T));
            var rows = new List<T>();
            lock (gate)
            {
                using (var command = Command("SELECT * FROM " + Quote(map.TableName), new object[0]))
                using (var reader = command.ExecuteReader())
                {
                    // The property of each result column, looked up once per query.
                    var columns = Enumerable.Range(0, reader.FieldCount)
                        .Select(i => map.Columns.FirstOrDefault(c => string.Equals(c.Name, reader.GetName(i), StringComparison.OrdinalIgnoreCase)))
                        .ToArray();
                    while (reader.Read())
                    {
                        var row = new T();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            var column = columns[i];
                            if (column != null && !reader.IsDBNull(i))
                            {
                                column.SetValue(row, Convert.ChangeType(reader.GetValue(i), column.PropertyType, CultureInfo.InvariantCulture));
                            }
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        int Insert(object obj, string conflict)
        {
            var map = new TableMapping(obj.GetType());
            return Execute("INSERT " + conflict + "INTO " + Quote(map.TableName) + " (" + string.Join(", ", map.Columns.Select(c => Quote(c.Name))) +
                ") VALUES (" + string.Join(", ", map.Columns.Select(c => "?")) + ")", map.Columns.Select(c => c.GetValue(obj)).ToArray());
        }

        /// <summary>
        /// Applies one call to each object; in a transaction, an error rolls back the whole batch
        /// and is thrown on.
        /// </summary>
        int ForAll(IEnumerable objects, bool runInTransaction, Func<object, int> each)
        {
            lock (gate)
            {
                if (!runInTransaction)
                {
                    return objects.Cast<object>().Sum(each);
                }
                transaction = connection.BeginTransaction();
                try
                {
                    int count = objects.Cast<object>().Sum(each);
                    transaction.Commit();
                    return count;
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
                finally
                {
                    transaction.Dispose();
                    transaction = null;
                }
            }
        }

        SqliteCommand Command(string sql, object[] args)
        {
            // Each ? outside a quoted literal becomes the named parameter @pN, N counted from 0.
            var text = new StringBuilder();
            char quote = '\0';
            int index = 0;
            foreach (char c in sql)
            {
                if (quote == '\0' && c == '?')
                {
                    text.Append("@p").Append(index++);
                    continue;
                }
                if (quote == '\0' && (c == '\'' || c == '"'))
                {
                    quote = c;
                }
                else if (c == quote)
                {
                    quote = '\0';
                }
                text.Append(c);
            }
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = text.ToString();
            for (int i = 0; i < args.Length; i++)
            {
                object value = args[i] is bool flag ? (flag ? 1 : 0) : args[i];
                command.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
            }
            return command;
        }

        static string Quote(string name)
        {
            return "\"" + name + "\"";
        }

        static string SqlType(Type type)
        {
            if (type == typeof(string))
            {
                return "TEXT";
            }
            if (type == typeof(int) || type == typeof(long) || type == typeof(bool))
            {
                return "INTEGER";
            }
            if (type == typeof(double))
            {
                return "REAL";
            }
            throw new NotSupportedException("No SQLite column type for " + type);
        }

        class TableMapping
        {
            public readonly string TableName;
            public readonly PropertyInfo[] Columns;
            public readonly PropertyInfo PrimaryKey;

            public TableMapping(Type type)
            {
                TableName = type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
                Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetCustomAttribute<IgnoreAttribute>() == null)
                    .ToArray();
                PrimaryKey = Columns.FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);
            }

            public object KeyOf(object obj)
            {
                if (PrimaryKey == null)
                {
                    throw new NotSupportedException("Table " + TableName + " has no [PrimaryKey]");
                }
                return PrimaryKey.GetValue(obj);
            }
        }
    }

    /// <summary>
    /// A table's rows: each enumeration reads them all with SQL (LINQ then runs in memory).
    /// </summary>
    public class TableQuery<T> : IEnumerable<T> where T : new()
    {
        readonly SQLiteConnection connection;

        internal TableQuery(SQLiteConnection connection)
        {
            this.connection = connection;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return connection.ReadAll<T>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
