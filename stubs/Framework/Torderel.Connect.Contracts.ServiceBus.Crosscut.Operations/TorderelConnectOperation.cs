/*
 * Stand-in for the Connect service bus: the operation that a request runs, kept in its repository.
 * Context is the resource that the route names, its parents linked through Parent; the host runs
 * the steps that GetProcessStepNames yields and answers with the objects of ExpectedResultType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Connect.Contracts;
using Torderel.Framework.ServiceBus;

namespace Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations
{
    public class TorderelConnectOperation : BusinessObject
    {
        public ServiceBusObject Context { get; set; }

        public virtual Type ExpectedResultType => null;

        public virtual bool ShouldWriteObjectOfExpectedTypeToResponse => false;

        public virtual IEnumerable<string> GetProcessStepNames()
        {
            return Enumerable.Empty<string>();
        }
    }
}
