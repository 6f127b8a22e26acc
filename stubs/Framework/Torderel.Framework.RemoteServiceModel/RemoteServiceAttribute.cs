/*
 * Stand-in for the Connect service bus: registers a class as the remote service with this name
 * under the given service contract.
 */
using System;

namespace Torderel.Framework.RemoteServiceModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RemoteServiceAttribute : Attribute
    {
        public RemoteServiceAttribute(Type serviceContract, string name)
        {
            this.ServiceContract = serviceContract;
            this.Name = name;
        }

        public Type ServiceContract { get; }

        public string Name { get; }
    }
}
