/*
 * Stand-in for SQL Server's client parameter collection: the parameters of a command in the order
 * added, found by name without regard to case.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Data.SqlClient
{
    public sealed class SqlParameterCollection : IEnumerable<SqlParameter>
    {
        private readonly List<SqlParameter> parameters = new List<SqlParameter>();

        internal SqlParameterCollection()
        {
        }

        public SqlParameter this[string parameterName]
        {
            get { return this.parameters.First(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter(parameterName, value);
            this.parameters.Add(parameter);
            return parameter;
        }

        public IEnumerator<SqlParameter> GetEnumerator()
        {
            return this.parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
