/*
 * Stand-in for the Connect service bus: the severity of a process message.
 */
namespace Torderel.Connect.Contracts.Message
{
    public enum Severity
    {
        Info,
        Failure,
        Error,
    }
}
