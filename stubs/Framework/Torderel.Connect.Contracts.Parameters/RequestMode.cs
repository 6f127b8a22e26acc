/*
 * Stand-in for the Connect service bus: the HTTP method of a request.
 */
namespace Torderel.Connect.Contracts.Parameters
{
    public enum RequestMode
    {
        Get,
        Post,
        Put,
        Patch,
        Delete,
    }
}
