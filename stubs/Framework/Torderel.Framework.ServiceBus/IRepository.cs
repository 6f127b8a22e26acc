/*
 * Stand-in for the Connect service bus: the repository of one request, which holds its business
 * objects (request, parameter, operation, body, results) by type. A lookup by type also finds the
 * objects of its subclasses.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Framework.ServiceBus
{
    public interface IRepository
    {
        /// <summary>The one object of type T; throws when there is none or more than one.</summary>
        T GetSingularContent<T>() where T : BusinessObject;

        /// <summary>The one object of the given type; throws when there is none or more than one.</summary>
        BusinessObject GetSingularContent(Type type);

        /// <summary>False when there is no object of type T; throws when there is more than one.</summary>
        bool TryGetSingularContent<T>(out T content) where T : BusinessObject;

        /// <summary>True with the objects of the given type when there is at least one; content stays as it was otherwise.</summary>
        bool TryGetContent(Type type, ref IEnumerable<BusinessObject> content);

        void Store(BusinessObject content);

        /// <summary>Removes this instance; throws KeyNotFoundException when it is not stored.</summary>
        void Remove(BusinessObject content);
    }
}
