/*
 * Stand-in for SQL Server's bulk-copy options. SQLite locks the whole database file for each
 * writing transaction, so a table lock is always held while a batch is written.
 */
namespace System.Data.SqlClient
{
    [Flags]
    public enum SqlBulkCopyOptions
    {
        TableLock = 4,
    }
}
