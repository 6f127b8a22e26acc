/*
 * Stand-in for the framework's item collection and object builder: AddNew builds an object through
 * its [InjectionConstructor] (or its only public constructor), fills its [Dependency] properties
 * and keeps it, to dispose it with the work item. A constructor parameter or dependency is the work
 * item itself, a registered service, or else a new item built the same way. A new work item
 * becomes a child of this one and builds its own dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torderel.Framework.ObjectBuilder;

namespace Torderel.Framework.WorkItemModel
{
    public class ItemCollection
    {
        private readonly WorkItem owner;

        private readonly List<object> items = new List<object>();

        internal ItemCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public T AddNew<T>()
        {
            return (T)AddNew(typeof(T));
        }

        internal void DisposeAll()
        {
            foreach (var item in this.items.OfType<IDisposable>().Reverse().ToList())
            {
                item.Dispose();
            }

            this.items.Clear();
        }

        private object AddNew(Type type)
        {
            var constructors = type.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false)) ?? constructors.Single();
            var item = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            this.items.Add(item);

            var builder = this;
            var workItem = item as WorkItem;
            if (workItem != null)
            {
                workItem.Parent = this.owner;
                builder = workItem.Items;
            }

            foreach (var property in type.GetProperties().Where(p => p.IsDefined(typeof(DependencyAttribute), true)))
            {
                property.SetValue(item, builder.Resolve(property.PropertyType));
            }

            return item;
        }

        private object Resolve(Type type)
        {
            if (type.IsInstanceOfType(this.owner))
            {
                return this.owner;
            }

            return this.owner.Services.Get(type) ?? AddNew(type);
        }
    }
}
