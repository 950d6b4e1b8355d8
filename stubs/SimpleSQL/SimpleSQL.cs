// Stand-in for the SQL database plug-in, reduced to what the game's DataHelper calls: a SQLite database file under
// Application.persistentDataPath (through Microsoft.Data.Sqlite). A row type maps to a table named after the type,
// one column per public property or field; [PrimaryKey] marks the key column. Values always go in as parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SimpleSQL
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    public class Database : IDisposable
    {
        private readonly SqliteConnection _connection;

        // Opens (or creates) the file fileName in Application.persistentDataPath.
        public Database(string fileName)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = Path.Combine(Application.persistentDataPath, fileName),
                Pooling = false
            };
            _connection = new SqliteConnection(builder.ToString());
            _connection.Open();
            // Commits without waiting for the disk each time (the game saves on most actions).
            Execute("PRAGMA journal_mode = WAL; PRAGMA synchronous = NORMAL");
        }

        public void CreateTable(Type type)
        {
            Execute("CREATE TABLE IF NOT EXISTS " + Quote(type.Name) + " (" + string.Join(", ",
                GetColumns(type).Select(c => Quote(c.Name) + (IsKey(c) ? " PRIMARY KEY" : string.Empty))) + ")");
        }

        public IEnumerable<T> GetData<T>()
        {
            return GetData(typeof(T)).Cast<T>().ToList();
        }

        public IEnumerable<object> GetData(Type type)
        {
            MemberInfo[] columns = GetColumns(type);
            var rows = new List<object>();
            using (SqliteCommand command = CreateCommand("SELECT " + string.Join(", ", columns.Select(c => Quote(c.Name)))
                + " FROM " + Quote(type.Name)))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object row = Activator.CreateInstance(type);
                    for (var i = 0; i < columns.Length; i++)
                    {
                        SetValue(columns[i], row, reader.IsDBNull(i) ? null : reader.GetValue(i));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        // Inserts the row, or replaces the one with the same primary key.
        public void Save(object row)
        {
            MemberInfo[] columns = GetColumns(row.GetType());
            Execute("INSERT OR REPLACE INTO " + Quote(row.GetType().Name)
                + " (" + string.Join(", ", columns.Select(c => Quote(c.Name))) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "$p" + i)) + ")",
                columns.Select(c => GetValue(c, row)).ToArray());
        }

        // Deletes the row with the primary key of the given one.
        public void Delete(object row)
        {
            MemberInfo key = GetColumns(row.GetType()).First(IsKey);
            Execute("DELETE FROM " + Quote(row.GetType().Name) + " WHERE " + Quote(key.Name) + " = $p0", GetValue(key, row));
        }

        public void DeleteAll(Type type)
        {
            Execute("DELETE FROM " + Quote(type.Name));
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        private void Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = CreateCommand(sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        private SqliteCommand CreateCommand(string sql, params object[] values)
        {
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        private static MemberInfo[] GetColumns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Cast<MemberInfo>()
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                .ToArray();
        }

        private static bool IsKey(MemberInfo column)
        {
            return column.IsDefined(typeof(PrimaryKeyAttribute), true);
        }

        private static string Quote(string name)
        {
            return "\"" + name + "\"";
        }

        // Enums are stored as their numbers.
        private static object GetValue(MemberInfo column, object row)
        {
            object value = column is PropertyInfo property ? property.GetValue(row) : ((FieldInfo)column).GetValue(row);
            return value is Enum ? Convert.ToInt64(value) : value;
        }

        private static void SetValue(MemberInfo column, object row, object value)
        {
            Type type = column is PropertyInfo property ? property.PropertyType : ((FieldInfo)column).FieldType;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value != null)
            {
                value = type.IsEnum
                    ? Enum.ToObject(type, Convert.ToInt64(value))
                    : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (column is PropertyInfo target)
            {
                target.SetValue(row, value);
            }
            else
            {
                ((FieldInfo)column).SetValue(row, value);
            }
        }
    }
}
