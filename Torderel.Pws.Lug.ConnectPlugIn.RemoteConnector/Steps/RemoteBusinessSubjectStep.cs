/*
 * A step that runs a business subject of the plug-in by its name through the remote crosscut
 * service "TorderelPwsLugRemote", on the request's repository, and passes on its process messages.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps
{
    using System;
    using Torderel.Connect.Contracts.ServiceBus;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Framework.RemoteServiceModel;

    [CLSCompliant(false)]
    public abstract class RemoteBusinessSubjectStep : TorderelConnectBusinessSubject
    {
        private readonly string businessSubjectName;

        protected RemoteBusinessSubjectStep(string businessSubjectName)
        {
            this.businessSubjectName = businessSubjectName;
        }

        public override void Execute()
        {
            var result = RemoteServices.GetService<ICrosscutService>("TorderelPwsLugRemote").ExecuteBusinessSubject(this.businessSubjectName, Repository);
            foreach (var message in result.ProcessMessages)
            {
                TorderelConnectOperationResult.ProcessMessages.Add(message);
            }
        }

        public override void Rollback()
        {
        }
    }
}
