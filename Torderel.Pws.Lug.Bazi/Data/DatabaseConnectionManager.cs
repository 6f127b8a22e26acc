/*
 * Hands out the open connection to a database file by the file's name: the first request opens it,
 * later ones get the same connection. All of them are closed when the manager is disposed, which
 * the work item that built it does when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace Torderel.Pws.Lug.Bazi.Data
{
    public class DatabaseConnectionManager : IDisposable
    {
        private readonly Dictionary<string, SqlConnection> connections = new Dictionary<string, SqlConnection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// False when no file name is given or the database file cannot be opened.
        /// </summary>
        public bool TryGetOnce(string databaseFileName, out SqlConnection connection)
        {
            if (string.IsNullOrWhiteSpace(databaseFileName))
            {
                connection = null;
                return false;
            }

            if (this.connections.TryGetValue(databaseFileName, out connection))
            {
                return true;
            }

            var connectionString = new DbConnectionStringBuilder { { "AttachDbFilename", databaseFileName } }.ConnectionString;
            connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
            }
            catch (DbException)
            {
                connection.Dispose();
                connection = null;
                return false;
            }

            this.connections.Add(databaseFileName, connection);
            return true;
        }

        public void Dispose()
        {
            foreach (var connection in this.connections.Values)
            {
                connection.Dispose();
            }

            this.connections.Clear();
        }
    }
}
