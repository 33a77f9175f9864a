using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace noob_base_sharp
{
    /// <summary>
    /// The app's SQLite store. Every instance opens the same database file.
    /// </summary>
    public class local_data
    {
        public random random = new random();
        protected SqliteConnection connection;

        /// <summary>
        /// The database lives in the folder named by app_container_path.txt in the local application
        /// data folder, or in that data folder itself where the file is absent.
        /// </summary>
        public static string database_path()
        {
            string data_folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string container_file = Path.Combine(data_folder, "app_container_path.txt");
            string folder = File.Exists(container_file) ? File.ReadAllText(container_file).Trim() : data_folder;
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "local_data.db");
        }

        /// <summary>
        /// Opens the database and runs the schema, when one is given.
        /// </summary>
        public void init(string schema)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = database_path() }.ToString());
            connection.Open();
            if (schema != null)
            {
                execute(schema);
            }
        }

        private SqliteCommand command(string sql, IDictionary parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (DictionaryEntry parameter in parameters)
                {
                    command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }

        private static string quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public int execute(string sql, IDictionary parameters = null)
        {
            using (var command = this.command(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the rows as maps of the given fields to their text; with a callback, hands it the
        /// reader instead and returns no rows.
        /// </summary>
        public List<Dictionary<String, String>> query(string sql, List<String> fields, Dictionary<String, String> parameters, Func<SqliteDataReader, bool> callback)
        {
            var rows = new List<Dictionary<String, String>>();
            using (var command = this.command(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                if (callback != null)
                {
                    callback(reader);
                    return rows;
                }
                while (reader.Read())
                {
                    var row = new Dictionary<String, String>();
                    foreach (var field in fields)
                    {
                        int ordinal = reader.GetOrdinal(field);
                        row[field] = reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Returns the rows with every column.
        /// </summary>
        public List<Dictionary<String, object>> query_(string sql)
        {
            var rows = new List<Dictionary<String, object>>();
            using (var command = this.command(sql, null))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new Dictionary<String, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// The columns' values as parameters @p0, @p1, ... in the columns' order.
        /// </summary>
        private static Dictionary<String, object> numbered(List<String> columns, Dictionary<String, object> values)
        {
            var parameters = new Dictionary<String, object>();
            for (int i = 0; i < columns.Count; i++)
            {
                parameters.Add("p" + i, values[columns[i]]);
            }
            return parameters;
        }

        /// <summary>
        /// Inserts a row and returns its id.
        /// </summary>
        public String insert(Dictionary<String, object> values, string table)
        {
            var columns = values.Keys.ToList();
            var parameters = numbered(columns, values);
            string sql = columns.Count == 0
                ? "INSERT INTO " + quote(table) + " DEFAULT VALUES"
                : "INSERT INTO " + quote(table) + " (" + string.Join(", ", columns.Select(quote)) + ") VALUES (" + string.Join(", ", parameters.Keys.Select(name => "@" + name)) + ")";
            execute(sql, parameters);
            using (var command = this.command("SELECT last_insert_rowid()", null))
            {
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Saves a JSON object of column values: with an "id" it updates that row, else it inserts one.
        /// Returns the row's id.
        /// </summary>
        public long insert_json(string json, string table)
        {
            var values = new Dictionary<String, object>();
            if (JToken.Parse(json) is JObject columns)
            {
                foreach (var column in columns.Properties())
                {
                    values[column.Name] = column.Value is JValue value ? value.Value : column.Value.ToString(Formatting.None);
                }
            }
            if (!values.TryGetValue("id", out var id) || id == null)
            {
                values.Remove("id");
                return long.Parse(insert(values, table));
            }
            values.Remove("id");
            if (values.Count > 0)
            {
                var names = values.Keys.ToList();
                var parameters = numbered(names, values);
                parameters["id"] = id;
                execute("UPDATE " + quote(table) + " SET " + string.Join(", ", names.Select((name, i) => quote(name) + " = @p" + i)) + " WHERE id = @id", parameters);
            }
            return Convert.ToInt64(id);
        }

        /// <summary>
        /// Returns the rows as a JSON array of objects.
        /// </summary>
        public string query_json(string sql)
        {
            return JsonConvert.SerializeObject(query_(sql));
        }
    }

    /// <summary>
    /// Random whole numbers.
    /// </summary>
    public class random
    {
        private readonly Random generator = new Random();

        /// <summary>
        /// Returns count random whole numbers from min to max, both included.
        /// </summary>
        public List<int> get_values(int min, int max, int count)
        {
            var values = new List<int>();
            for (int i = 0; i < count; i++)
            {
                values.Add(generator.Next(min, max + 1));
            }
            return values;
        }
    }
}
