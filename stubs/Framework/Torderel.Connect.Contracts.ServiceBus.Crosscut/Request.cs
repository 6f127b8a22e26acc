/*
 * Stand-in for the Connect service bus: the state of the request being processed, kept in its
 * repository. A business subject stops it with a reason, marks it erroneous with the exception, or
 * sets it processing again; the host checks IsStopped after each step.
 */
using System;
using Torderel.Framework.ServiceBus;

namespace Torderel.Connect.Contracts.ServiceBus.Crosscut
{
    public sealed class Request : BusinessObject
    {
        public bool IsStopped { get; private set; }

        public string StopReason { get; private set; }

        public Exception Error { get; private set; }

        public void SetProcessing()
        {
            this.IsStopped = false;
            this.StopReason = null;
            this.Error = null;
        }

        public void SetStopped(string reason)
        {
            this.IsStopped = true;
            this.StopReason = reason;
        }

        public void SetErroneous(Exception exception)
        {
            this.IsStopped = true;
            this.Error = exception;
        }
    }
}
