/*
 * Stand-in for the Connect service bus: the HTTP method of a request. Update names the full update
 * that PUT makes.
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
        Update = Put,
    }
}
