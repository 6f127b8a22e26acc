/*
 * Stand-in for the Connect service bus: the failure of a task that a step runs.
 */
using System;

namespace Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution
{
    public class TaskExecutionException : Exception
    {
        public TaskExecutionException(string message)
            : base(message)
        {
        }

        public TaskExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
