/*
 * Stand-in for the Connect service bus: binds a REST operation to its method and route, which
 * runs below /{api}/{version}/.
 */
using System;

namespace Torderel.Connect.Contracts.Rest.Operations
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OperationContractAttribute : Attribute
    {
        public OperationContractAttribute(OperationMethod method, string api, string version, string route)
        {
            Method = method;
            Api = api;
            Version = version;
            Route = route;
        }

        public OperationMethod Method { get; }

        public string Api { get; }

        public string Version { get; }

        public string Route { get; }
    }
}
