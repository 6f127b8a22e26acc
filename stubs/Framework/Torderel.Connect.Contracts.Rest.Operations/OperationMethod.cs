/*
 * Stand-in for the Connect service bus: the HTTP method of a REST operation.
 */
namespace Torderel.Connect.Contracts.Rest.Operations
{
    public enum OperationMethod
    {
        Get,
        Post,
        Put,
        Patch,
        Delete,
    }
}
