using System;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace Zenlarel.Utilities
{
    /// <summary>
    /// One SQLite database. Every call opens the connection, runs and closes it. The calls with an
    /// error parameter report failures there instead of throwing; Execute(sql) throws.
    /// </summary>
    public class SQLiteAccess
    {
        private string m_ConnectionString;

        public SQLiteAccess(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        private SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(m_ConnectionString);
            // SQLite creates the file but not its folder.
            PathUtil.CheckDirectory(connection.DataSource);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// One row per result, holding the given columns. types[i] ("int", "long", "float",
        /// "double", "bool", "string") converts column i; without it the value stays as SQLite
        /// returns it, with NULL as null.
        /// </summary>
        public DynamicList Query(string sql, string[] columns, string[] types, out string error)
        {
            error = null;
            DynamicList rows = new DynamicList();
            try
            {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DynamicDictionary row = new DynamicDictionary();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            object value = reader[columns[i]];
                            value = value is DBNull ? null : value;
                            string type = (types != null && i < types.Length) ? types[i] : null;
                            row.set(columns[i], ConvertValue(value, type));
                        }
                        rows.Add(row);
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return rows;
        }

        public DynamicList Query(string sql, string[] columns, out string error)
        {
            return Query(sql, columns, null, out error);
        }

        /// <summary>
        /// Returns the number of rows changed, or -1 with the error.
        /// </summary>
        public int Execute(string sql, out string error)
        {
            int lastInsertRowId;
            return ExecuteInsert(sql, out lastInsertRowId, out error);
        }

        public int Execute(string sql)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// As Execute, and gives the row id of the last insert on this connection.
        /// </summary>
        public int ExecuteInsert(string sql, out int lastInsertRowId, out string error)
        {
            error = null;
            lastInsertRowId = 0;
            try
            {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    int count = command.ExecuteNonQuery();
                    command.CommandText = "select last_insert_rowid()";
                    lastInsertRowId = Convert.ToInt32(command.ExecuteScalar());
                    return count;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// Deletes the rows of table whose column equals value. Failures are logged.
        /// </summary>
        public int Deletecolums(string table, string value, string column)
        {
            try
            {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = new SqliteCommand(string.Format("delete from \"{0}\" where \"{1}\" = $value", table, column), connection))
                {
                    command.Parameters.AddWithValue("$value", value);
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[SQLiteAccess] Deletecolums: " + e.Message);
                return -1;
            }
        }

        private static object ConvertValue(object value, string type)
        {
            if (value == null || string.IsNullOrEmpty(type))
            {
                return value;
            }
            switch (type.ToLower())
            {
                case "int": return Convert.ToInt32(value);
                case "long": return Convert.ToInt64(value);
                case "float": return Convert.ToSingle(value);
                case "double": return Convert.ToDouble(value);
                case "bool": return Convert.ToBoolean(value);
                case "string": return Convert.ToString(value);
            }
            return value;
        }
    }
}
