using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace TrayIcon.Util
{
    /// <summary>
    /// The local notifications store: a SQLite file in the user's data folder, created with its
    /// table on first use.
    /// </summary>
    public static class Database
    {
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS Notifications (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT)";

        private static SqliteConnection Open()
        {
            var connection = new SqliteConnection("Data Source=" + Shared.UserDataPath("TrayIcon.db"));
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = Schema;
            command.ExecuteNonQuery();
            return connection;
        }

        /// <summary>
        /// Inserts one row; the keys name the columns and the values go in as parameters.
        /// </summary>
        public static void SaveDB(string table, Dictionary<string, object> fields)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            var names = fields.Keys.ToList();
            command.CommandText = $"INSERT INTO {table} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select((_, i) => "$p" + i))})";
            for (var i = 0; i < names.Count; i++)
            {
                command.Parameters.AddWithValue("$p" + i, fields[names[i]]);
            }
            command.ExecuteNonQuery();
        }

        public static DataTable SQLite_Datatable(string sql)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var table = new DataTable();
            table.Load(reader);
            return table;
        }
    }
}
