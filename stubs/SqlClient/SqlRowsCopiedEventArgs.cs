/*
 * Stand-in for SQL Server's bulk-copy progress event: the rows copied so far.
 */
namespace System.Data.SqlClient
{
    public delegate void SqlRowsCopiedEventHandler(object sender, SqlRowsCopiedEventArgs e);

    public class SqlRowsCopiedEventArgs : EventArgs
    {
        public SqlRowsCopiedEventArgs(long rowsCopied)
        {
            RowsCopied = rowsCopied;
        }

        public long RowsCopied { get; }
    }
}
