/*
 * Stand-in for the Connect service bus: the base of a business subject, one step of an operation.
 * The bus hands it the request's repository and the operation result, then calls Execute, and
 * Rollback when Execute fails.
 */
using Torderel.Framework.ServiceBus;

namespace Torderel.Connect.Contracts.ServiceBus.Crosscut
{
    public abstract class TorderelConnectBusinessSubject
    {
        public IRepository Repository { get; set; }

        public TorderelConnectOperationResult TorderelConnectOperationResult { get; set; }

        public abstract void Execute();

        public abstract void Rollback();
    }
}
