/*
 * Stand-in for SQL Server's client transaction. The code only passes null for it (no transaction is
 * begun anywhere), so it has no members.
 */
namespace System.Data.SqlClient
{
    public sealed class SqlTransaction
    {
        private SqlTransaction()
        {
        }
    }
}
