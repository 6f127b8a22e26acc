/*
 * Stand-in for the Connect service bus: the parameters of a request, kept in its repository: the
 * request mode, the query parameters by name (e.g. "reference-date") and the names of the
 * properties that the body writes (null when the request has no body).
 */
using System.Collections.Generic;
using Torderel.Framework.ServiceBus;

namespace Torderel.Connect.Contracts.Parameters
{
    public sealed class Parameter : BusinessObject
    {
        public RequestMode RequestMode { get; set; }

        public IDictionary<string, string> CustomParameters { get; } = new Dictionary<string, string>();

        public PropertiesToWriteParameter PropertiesToWrite { get; set; }
    }
}
