/*
 * Stand-in for the Connect service bus: the names of the properties that a request body writes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torderel.Connect.Contracts.Parameters
{
    public sealed class PropertiesToWriteParameter
    {
        public PropertiesToWriteParameter(IEnumerable<string> properties)
        {
            this.Properties = properties.ToList();
        }

        public IEnumerable<string> Properties { get; }
    }
}
