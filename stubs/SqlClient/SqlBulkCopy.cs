/*
 * Stand-in for SQL Server's bulk copy, writing to SQLite. Like SQL Server's, it maps the source's
 * columns to the destination's by ordinal, writes each batch of BatchSize rows (0: all rows) in a
 * transaction of its own, so that the batches already written stay when a later one fails, and
 * raises SqlRowsCopied every NotifyAfter rows (0: never). The timeout is each statement's.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlBulkCopy : IDisposable
    {
        private readonly SqlConnection connection;

        private int notifyAfter;

        private int batchSize;

        private int bulkCopyTimeout = 30;

        /// <summary>
        /// This stub ignores copyOptions and externalTransaction, so each batch gets a transaction
        /// of its own; SQL Server's class writes inside a given external transaction instead.
        /// </summary>
        public SqlBulkCopy(SqlConnection connection, SqlBulkCopyOptions copyOptions, SqlTransaction externalTransaction)
        {
            this.connection = connection;
        }

        public event SqlRowsCopiedEventHandler SqlRowsCopied;

        public int NotifyAfter
        {
            get { return this.notifyAfter; }
            set { this.notifyAfter = NotNegative(value, nameof(NotifyAfter)); }
        }

        public int BatchSize
        {
            get { return this.batchSize; }
            set { this.batchSize = NotNegative(value, nameof(BatchSize)); }
        }

        public int BulkCopyTimeout
        {
            get { return this.bulkCopyTimeout; }
            set { this.bulkCopyTimeout = NotNegative(value, nameof(BulkCopyTimeout)); }
        }

        public bool EnableStreaming { get; set; }

        public string DestinationTableName { get; set; }

        public void WriteToServer(SqlDataReader reader)
        {
            WriteToServer(reader.Inner);
        }

        /// <summary>
        /// This stub does not check DestinationTableName, unlike SQL Server's class, which throws
        /// InvalidOperationException when it is unset; here the name goes straight into the SQL
        /// text.
        /// </summary>
        public void WriteToServer(DbDataReader reader)
        {
            var target = this.connection.Inner;
            var columns = new List<string>();
            using (var shape = target.CreateCommand())
            {
                shape.CommandText = "SELECT * FROM " + DestinationTableName + " WHERE 0 = 1";
                using (var destination = shape.ExecuteReader())
                {
                    for (var i = 0; i < destination.FieldCount; i++)
                    {
                        columns.Add("[" + destination.GetName(i).Replace("]", "]]") + "]");
                    }
                }
            }

            if (reader.FieldCount > columns.Count)
            {
                throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the source or destination.");
            }

            using (var insert = target.CreateCommand())
            {
                var names = Enumerable.Range(0, reader.FieldCount).Select(i => "@p" + i).ToList();
                insert.CommandText = "INSERT INTO " + DestinationTableName + " (" + string.Join(", ", columns.Take(names.Count)) + ") VALUES (" + string.Join(", ", names) + ")";
                insert.CommandTimeout = this.bulkCopyTimeout;
                var parameters = names.Select(n => insert.Parameters.Add(new SqliteParameter { ParameterName = n })).ToList();

                long rows = 0;
                SqliteTransaction batch = null;
                try
                {
                    while (reader.Read())
                    {
                        insert.Transaction = batch = batch ?? target.BeginTransaction();
                        for (var i = 0; i < parameters.Count; i++)
                        {
                            parameters[i].Value = reader.GetValue(i);
                        }

                        insert.ExecuteNonQuery();
                        rows++;
                        if (this.batchSize > 0 && rows % this.batchSize == 0)
                        {
                            batch.Commit();
                            batch.Dispose();
                            batch = null;
                        }

                        if (this.notifyAfter > 0 && rows % this.notifyAfter == 0)
                        {
                            SqlRowsCopied?.Invoke(this, new SqlRowsCopiedEventArgs(rows));
                        }
                    }

                    batch?.Commit();
                }
                finally
                {
                    batch?.Dispose();
                }
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        private static int NotNegative(int value, string name)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }

            return value;
        }
    }
}
