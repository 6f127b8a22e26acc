/*
 * Stand-in for the Connect service bus: names a business subject; the bus runs a subject by this
 * name.
 */
using System;

namespace Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BusinessSubjectAttribute : Attribute
    {
        public BusinessSubjectAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
