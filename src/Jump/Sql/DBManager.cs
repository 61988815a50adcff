using System;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace Jump.Sql
{
    /// <summary>
    /// A local SQLite database under Application.persistentDataPath.
    /// </summary>
    public class DBManager : Singleton<DBManager>
    {
        private SqliteConnection connection;
        private SqliteDataReader reader;

        /// <summary>
        /// Opens (or creates) persistentDataPath/&lt;name&gt;.db.
        /// </summary>
        public bool OpenSQLite(string name)
        {
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                string path = Path.Combine(Application.persistentDataPath, name + ".db");
                // The other methods need this to have succeeded; after a failure connection is
                // null.
                connection = new SqliteConnection("Data Source=" + path);
                connection.Open();
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("DBManager: cannot open " + name + ": " + e.Message);
                connection = null;
                return false;
            }
        }

        /// <summary>
        /// All rows of the table, or null when there is no such table.
        /// </summary>
        public SqliteDataReader ReadFullTable(string tableName)
        {
            using (SqliteCommand check = connection.CreateCommand())
            {
                // The name is bound as a parameter, and = compares it byte for byte, so its case
                // must match the stored table name.
                check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = $name";
                check.Parameters.AddWithValue("$name", tableName);
                if (Convert.ToInt64(check.ExecuteScalar()) == 0)
                    return null;
            }
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = "SELECT * FROM " + Identifier(tableName);
            // The reader is kept in the field so CloseConnection can dispose it.
            reader = command.ExecuteReader();
            return reader;
        }

        public void CreateTable(string name, string[] colNames, string[] colTypes)
        {
            StringBuilder sql = new StringBuilder("CREATE TABLE " + Identifier(name) + " (");
            for (int i = 0; i < colNames.Length; i++)
            {
                if (i > 0)
                    sql.Append(", ");
                // Column types go in as written; colTypes needs at least as many entries as
                // colNames.
                sql.Append(Identifier(colNames[i]) + " " + colTypes[i]);
            }
            sql.Append(")");
            ExecuteQuery(sql.ToString());
        }

        /// <summary>
        /// Runs the statement as given; the number of rows changed.
        /// </summary>
        public int ExecuteQuery(string sqlQuery)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sqlQuery;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one row. The values come as SQL literals ('text' with '' for a quote, or a
        /// number); each is bound as a parameter.
        /// </summary>
        public int InsertValues(string tableName, params string[] values)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                StringBuilder sql = new StringBuilder("INSERT INTO " + Identifier(tableName) + " VALUES (");
                for (int i = 0; i < values.Length; i++)
                {
                    if (i > 0)
                        sql.Append(", ");
                    sql.Append("$p" + i);
                    // Parameters are named $p0, $p1 and so on, in the order of the table's
                    // declared columns, because the INSERT names no columns.
                    command.Parameters.AddWithValue("$p" + i, FromLiteral(values[i]));
                }
                sql.Append(")");
                command.CommandText = sql.ToString();
                return command.ExecuteNonQuery();
            }
        }

        public void CloseConnection()
        {
            // The reader is disposed before the connection it reads from.
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        private static string Identifier(string name)
        {
            // Double quotes inside a name are doubled, so my"t becomes "my""t" and cannot end the
            // identifier early.
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static object FromLiteral(string literal)
        {
            if (literal == null)
                return DBNull.Value;
            string s = literal.Trim();
            // A quoted literal loses its outer quotes and each '' becomes one quote, so 'it''s'
            // binds the text it's.
            if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
                return s.Substring(1, s.Length - 2).Replace("''", "'");
            if (s.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                return DBNull.Value;
            long l;
            // Integers are tried before doubles, so 42 binds as the long 42 rather than 42.0; 1.5
            // falls through to a double.
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                return l;
            double d;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            // Anything else binds as the original, untrimmed text.
            return literal;
        }
    }
}
