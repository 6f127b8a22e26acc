/*
 * Stand-in for the Connect service bus: the repository that the bus fills for a request and hands
 * to each business subject. Objects are kept by instance in the order stored; a lookup by type
 * matches that type and its subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torderel.Framework.ServiceBus
{
    public sealed class BusinessObjectRepository : IRepository
    {
        private readonly List<BusinessObject> contents = new List<BusinessObject>();

        public T GetSingularContent<T>() where T : BusinessObject
        {
            return (T)this.GetSingularContent(typeof(T));
        }

        public BusinessObject GetSingularContent(Type type)
        {
            BusinessObject content;
            if (!this.TryGetSingularContent(type, out content))
            {
                throw new InvalidOperationException("The repository holds no object of type " + type.FullName + ".");
            }

            return content;
        }

        public bool TryGetSingularContent<T>(out T content) where T : BusinessObject
        {
            BusinessObject found;
            bool result = this.TryGetSingularContent(typeof(T), out found);
            content = (T)found;
            return result;
        }

        public bool TryGetContent(Type type, ref IEnumerable<BusinessObject> content)
        {
            var found = this.Find(type);
            if (found.Count == 0)
            {
                return false;
            }

            content = found;
            return true;
        }

        public void Store(BusinessObject content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            if (this.IndexOf(content) < 0)
            {
                this.contents.Add(content);
            }
        }

        public void Remove(BusinessObject content)
        {
            int index = this.IndexOf(content);
            if (index < 0)
            {
                throw new KeyNotFoundException("The repository does not hold this object.");
            }

            this.contents.RemoveAt(index);
        }

        private bool TryGetSingularContent(Type type, out BusinessObject content)
        {
            var found = this.Find(type);
            if (found.Count > 1)
            {
                throw new InvalidOperationException("The repository holds " + found.Count + " objects of type " + type.FullName + ".");
            }

            content = found.FirstOrDefault();
            return content != null;
        }

        private List<BusinessObject> Find(Type type)
        {
            return this.contents.Where(type.IsInstanceOfType).ToList();
        }

        private int IndexOf(BusinessObject content)
        {
            return this.contents.FindIndex(stored => ReferenceEquals(stored, content));
        }
    }
}
