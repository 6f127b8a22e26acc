/*
 * Stand-in for the Connect service bus: the base of a plug-in's remote crosscut service. It runs a
 * business subject of the application by name on the given repository and returns the operation
 * result.
 */
using Torderel.Connect.Contracts.ServiceBus;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution;

namespace Torderel.Framework.ServiceBus.Crosscut
{
    public class RemoteCrosscutServiceBase : ICrosscutService
    {
        public TorderelConnectOperationResult ExecuteBusinessSubject(string businessSubjectName, IRepository repository)
        {
            var operationResult = new TorderelConnectOperationResult();
            BusinessSubjectRunner.Execute(businessSubjectName, repository, operationResult);
            return operationResult;
        }
    }
}
