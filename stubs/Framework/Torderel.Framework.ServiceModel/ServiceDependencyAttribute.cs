/*
 * Stand-in for the Connect service bus: marks a property of a business subject that the bus fills
 * with a service before the subject runs.
 */
using System;

namespace Torderel.Framework.ServiceModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
    }
}
