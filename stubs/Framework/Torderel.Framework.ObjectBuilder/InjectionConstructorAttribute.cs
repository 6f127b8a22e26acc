/*
 * Stand-in for the framework's object builder: marks the constructor that ItemCollection.AddNew
 * calls, its parameters resolved like dependencies.
 */
using System;

namespace Torderel.Framework.ObjectBuilder
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }
}
