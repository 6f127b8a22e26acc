/*
 * Stand-in for the Connect service bus: the remote service through which the bus runs a business
 * subject by its [BusinessSubject] name on a request's repository.
 */
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;

namespace Torderel.Connect.Contracts.ServiceBus
{
    public interface ICrosscutService
    {
        TorderelConnectOperationResult ExecuteBusinessSubject(string businessSubjectName, IRepository repository);
    }
}
