/*
 * Stand-in for the framework's trace levels; the values follow System.Diagnostics.TraceLevel.
 */
namespace Torderel.Framework.Diagnostics
{
    public enum Level
    {
        Information = 3,
        Verbose = 4,
    }
}
