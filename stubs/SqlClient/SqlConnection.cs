/*
 * Stand-in for SQL Server's client connection, handing the work on to SQLite. The connection string
 * names the database file by AttachDbFilename; the file must exist. A schema of SQL Server is a
 * SQLite database file beside it, named after the main file and the schema
 * (target.db -> target.torderel.db for [torderel]), attached under the schema's name when opened.
 */
using System;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        private readonly string fileName;

        public SqlConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            this.fileName = builder.TryGetValue("AttachDbFilename", out value) ? Convert.ToString(value) : string.Empty;
            this.Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = this.fileName, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
        }

        public string Database
        {
            get { return Path.GetFileNameWithoutExtension(this.fileName); }
        }

        internal SqliteConnection Inner { get; }

        public void Open()
        {
            this.Inner.Open();
            var directory = Path.GetDirectoryName(Path.GetFullPath(this.fileName));
            var stem = Path.GetFileNameWithoutExtension(this.fileName);
            var extension = Path.GetExtension(this.fileName);
            foreach (var schemaFile in Directory.GetFiles(directory, stem + ".*" + extension))
            {
                var schema = Path.GetFileNameWithoutExtension(schemaFile).Substring(stem.Length + 1);
                using (var attach = this.Inner.CreateCommand())
                {
                    attach.CommandText = "ATTACH DATABASE $file AS [" + schema.Replace("]", "]]") + "]";
                    attach.Parameters.AddWithValue("$file", schemaFile);
                    attach.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            this.Inner.Dispose();
        }
    }
}
