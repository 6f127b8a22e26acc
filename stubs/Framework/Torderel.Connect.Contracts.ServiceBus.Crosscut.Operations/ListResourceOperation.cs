/*
 * Stand-in for the Connect service bus: an operation that answers with a list of resources.
 */
namespace Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations
{
    public abstract class ListResourceOperation : TorderelConnectOperation
    {
    }
}
