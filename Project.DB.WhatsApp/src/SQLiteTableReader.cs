using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Project.DB.WhatsApp
{
    /// <summary>
    /// Reads rows of one SQLite database file into entity objects, filling each property whose
    /// name is a column of the result. A missing file or table gives an empty list.
    /// </summary>
    public abstract class SQLiteTableReader
    {
        readonly string _dbPath;

        protected SQLiteTableReader(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// All rows of the table named as the entity class, in the given order when one is given.
        /// </summary>
        protected List<T> GetTable<T>(string orderBy = null) where T : new()
        {
            return Query<T>(typeof(T).Name, "SELECT * FROM " + typeof(T).Name + (orderBy == null ? "" : " ORDER BY " + orderBy));
        }

        protected List<T> Query<T>(string table, string sql, params SQLiteParameter[] parameters) where T : new()
        {
            var list = new List<T>();
            if (string.IsNullOrEmpty(_dbPath) || !File.Exists(_dbPath))
            {
                return list;
            }

            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = _dbPath }.ToString()))
            {
                connection.Open();
                using (var exists = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name", connection))
                {
                    exists.Parameters.AddWithValue("@name", table);
                    if (Convert.ToInt64(exists.ExecuteScalar()) == 0)
                    {
                        Trace(table);
                        return list;
                    }
                }

                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters);
                    using (var reader = command.ExecuteReader())
                    {
                        var properties = new PropertyInfo[reader.FieldCount];
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            properties[i] = typeof(T).GetProperty(reader.GetName(i));
                        }

                        while (reader.Read())
                        {
                            var row = new T();
                            for (int i = 0; i < properties.Length; i++)
                            {
                                var value = reader.GetValue(i);
                                if (properties[i] != null && properties[i].CanWrite && value != DBNull.Value)
                                {
                                    var type = Nullable.GetUnderlyingType(properties[i].PropertyType) ?? properties[i].PropertyType;
                                    properties[i].SetValue(row, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                                }
                            }
                            list.Add(row);
                        }
                    }
                }
            }

            return list;
        }

        static void Trace(string table)
        {
            System.Diagnostics.Trace.TraceInformation("table " + table + " is not in the database");
        }
    }
}
