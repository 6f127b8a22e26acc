/*
 * Stand-in for the Connect service bus: marks a type that the bus serialises as a known type.
 */
using System;

namespace Torderel.Framework.ServiceBus
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DsbKnownTypeAttribute : Attribute
    {
    }
}
