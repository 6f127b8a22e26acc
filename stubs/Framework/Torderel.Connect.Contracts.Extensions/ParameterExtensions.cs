/*
 * Stand-in for the Connect service bus: reads the properties written in the body from a request's
 * parameters.
 */
using Torderel.Connect.Contracts.Parameters;

namespace Torderel.Connect.Contracts.Extensions
{
    public static class ParameterExtensions
    {
        /// <summary>The properties that the body writes, or null when the request has no body.</summary>
        public static PropertiesToWriteParameter GetPropertiesToWrite(this Parameter parameter)
        {
            return parameter.PropertiesToWrite;
        }
    }
}
