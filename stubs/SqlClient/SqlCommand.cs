/*
 * Stand-in for SQL Server's client command: its text runs unchanged on the connection's SQLite
 * database, with its parameters bound by name.
 */
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand(string commandText)
            : this(commandText, null)
        {
        }

        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Parameters = new SqlParameterCollection();
        }

        public string CommandText { get; }

        public SqlConnection Connection { get; }

        public SqlParameterCollection Parameters { get; }

        public SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("ExecuteReader: the command has no connection.");
            }

            var command = Connection.Inner.CreateCommand();
            command.CommandText = CommandText;
            foreach (var parameter in Parameters)
            {
                // A null Value binds as NULL here; SQL Server's command instead fails, reporting
                // the parameter as not supplied, unless the value is DBNull.Value.
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }

            return new SqlDataReader(command, command.ExecuteReader(behavior));
        }

        public void Dispose()
        {
        }
    }
}
