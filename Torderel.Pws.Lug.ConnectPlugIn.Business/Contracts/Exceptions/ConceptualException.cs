/*
 * Thrown when the request itself is wrong: bad input, missing or forbidden fields, objects not found.
 */
using Torderel.Connect.Contracts.Message;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions
{
    public sealed class ConceptualException : LugException
    {
        public ConceptualException(ProcessMessage processMessage)
            : base(processMessage)
        {
        }
    }
}
