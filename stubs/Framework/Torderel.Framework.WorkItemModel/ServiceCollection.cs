/*
 * Stand-in for the framework's service collection of a work item: services by type; Get looks in
 * the work item's parents too and gives null when none is registered.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Framework.WorkItemModel
{
    public class ServiceCollection
    {
        private readonly WorkItem owner;

        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public void Add<T>(T service)
        {
            this.services[typeof(T)] = service;
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        internal object Get(Type type)
        {
            for (var workItem = this.owner; workItem != null; workItem = workItem.Parent)
            {
                object service;
                if (workItem.Services.services.TryGetValue(type, out service))
                {
                    return service;
                }
            }

            return null;
        }
    }
}
