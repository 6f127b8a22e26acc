/*
 * Stand-in for SQL Server's client command parameter: a name and a value.
 */
namespace System.Data.SqlClient
{
    public sealed class SqlParameter
    {
        internal SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; }

        public object Value { get; }
    }
}
