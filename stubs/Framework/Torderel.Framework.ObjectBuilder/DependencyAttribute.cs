/*
 * Stand-in for the framework's object builder: marks a property that ItemCollection.AddNew fills
 * with a service, the work item, or a newly built object of the property's type.
 */
using System;

namespace Torderel.Framework.ObjectBuilder
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependencyAttribute : Attribute
    {
    }
}
