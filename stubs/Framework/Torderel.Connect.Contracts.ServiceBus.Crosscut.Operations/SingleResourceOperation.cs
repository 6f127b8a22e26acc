/*
 * Stand-in for the Connect service bus: an operation that answers with one resource.
 */
namespace Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations
{
    public abstract class SingleResourceOperation : TorderelConnectOperation
    {
    }
}
