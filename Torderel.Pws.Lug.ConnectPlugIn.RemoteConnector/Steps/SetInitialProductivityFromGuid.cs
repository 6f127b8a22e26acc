/*
 * First step of every operation: the client GUID of the route becomes the productivity that the
 * workplace's ProductivityStep resolves. A client id that is no GUID stops the request.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps
{
    using System;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Framework.ServiceBus.Contracts;
    using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.SetInitialProductivityFromGuid"), CLSCompliant(false)]
    public sealed class SetInitialProductivityFromGuid : TorderelConnectBusinessSubject
    {
        public override void Execute()
        {
            var client = Repository.GetSingularContent<Client>();
            Guid clientGuid;
            if (!Guid.TryParse(client.Id, out clientGuid))
            {
                StepMessages.Stop(this, "The client id '" + client.Id + "' is not a GUID.");
                return;
            }

            Repository.Store(new Productivity { Id = clientGuid.ToString() });
        }

        public override void Rollback()
        {
        }
    }
}
