/*
 * Stand-in for SQL Server's client data reader over a SQLite result. A column's type is the one
 * SQL Server's client gives for the type name the column was declared with (bigint, int, bit,
 * decimal, datetime, ...), and SQLite's own otherwise.
 */
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlDataReader : IDisposable
    {
        private static readonly Dictionary<string, Type> SqlServerTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "bigint", typeof(long) }, { "int", typeof(int) }, { "smallint", typeof(short) }, { "tinyint", typeof(byte) },
            { "bit", typeof(bool) }, { "decimal", typeof(decimal) }, { "numeric", typeof(decimal) }, { "money", typeof(decimal) },
            { "float", typeof(double) }, { "real", typeof(float) }, { "date", typeof(DateTime) }, { "datetime", typeof(DateTime) },
            { "datetime2", typeof(DateTime) }, { "smalldatetime", typeof(DateTime) }, { "uniqueidentifier", typeof(Guid) },
            { "binary", typeof(byte[]) }, { "varbinary", typeof(byte[]) }, { "image", typeof(byte[]) },
        };

        private readonly SqliteCommand command;

        internal SqlDataReader(SqliteCommand command, SqliteDataReader inner)
        {
            this.command = command;
            Inner = inner;
        }

        public bool HasRows
        {
            get { return Inner.HasRows; }
        }

        public int FieldCount
        {
            get { return Inner.FieldCount; }
        }

        internal SqliteDataReader Inner { get; }

        public string GetName(int ordinal)
        {
            return Inner.GetName(ordinal);
        }

        public Type GetFieldType(int ordinal)
        {
            Type type;
            var declared = Inner.GetDataTypeName(ordinal).Split('(')[0].Trim();
            return SqlServerTypes.TryGetValue(declared, out type) ? type : Inner.GetFieldType(ordinal);
        }

        public void Dispose()
        {
            Inner.Dispose();
            this.command.Dispose();
        }
    }
}
