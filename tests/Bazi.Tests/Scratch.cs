/*
 * Gives each test its own folder under the system temp path, where it writes text files and SQLite
 * databases and then reads query results back as strings. Dispose deletes the folder with
 * everything in it. The static Settings and Export helpers build the settings XML that the tests
 * hand to Facade.Configure and ConfigurationLoader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Bazi.Tests
{
    /// <summary>
    /// A temporary folder with the files and SQLite databases that a test runs on.
    /// </summary>
    internal sealed class Scratch : IDisposable
    {
        public Scratch()
        {
            // A new GUID in N format (32 hex digits, no hyphens) keeps the folders of concurrent
            // tests apart.
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bazi-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; }

        public static string Settings(string config)
        {
            return "<settings xmlns=\"http://xml.torderel.de/pws/lug/dbm-runtime-config/v1\"><dbm><config>" + config + "</config></dbm></settings>";
        }

        public static string Export(string selectors, string defaultSelector, string packages = "")
        {
            return "<export><selectors>" + selectors + "</selectors><defaults><selector>" + defaultSelector + "</selector></defaults><packages>" + packages + "</packages></export>";
        }

        public string Path(string name)
        {
            return System.IO.Path.Combine(Folder, name);
        }

        public string File(string name, string text)
        {
            // Creating the parent directory first lets names such as in/shuttle.xml place files in
            // sub folders.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path(name)));
            System.IO.File.WriteAllText(Path(name), text);
            return Path(name);
        }

        public string Database(string name, string sql = "")
        {
            // Pooling=False lets the file be closed when the connection is disposed. A pooled
            // connection would keep it open and block the folder deletion in Dispose.
            using (var connection = new SqliteConnection("Data Source=" + Path(name) + ";Pooling=False"))
            using (var command = connection.CreateCommand())
            {
                // Opening creates the database file if it is missing. With an empty sql argument,
                // this leaves an empty database.
                connection.Open();
                if (sql.Length > 0)
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }

            return Path(name);
        }

        public List<string> Rows(string name, string sql)
        {
            var rows = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + Path(name) + ";Pooling=False"))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row becomes its values joined with "|". DBNull is written as NULL,
                        // so it stays distinct from an empty string, and the invariant culture
                        // renders 14.6 with a dot on every machine.
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "NULL" : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
                    }
                }
            }

            return rows;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
