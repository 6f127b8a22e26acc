/*
 * Stand-in for the Connect service bus: the result of running business subjects, the process
 * messages that they report.
 */
using System.Collections.Generic;
using Torderel.Connect.Contracts.Message;

namespace Torderel.Connect.Contracts.ServiceBus.Crosscut
{
    public sealed class TorderelConnectOperationResult
    {
        public IList<ProcessMessage> ProcessMessages { get; } = new List<ProcessMessage>();
    }
}
